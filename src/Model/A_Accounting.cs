/*
 * Plain data classes with auto-properties and no logic of their own; they carry rows for
 * accounting result sets and the grids that show them. M_ROJMEL puts a credit side and a debit
 * side in one row, each with voucher type and number, parent and account names, narration, amounts
 * and a link field. M_PNLModel holds flat rows with head and account ids, sort numbers and an
 * EXPANDED flag. M_PNLView holds left and right name and amount columns. M_TARIJ and M_TRL_BAL
 * hold opening, period and current credit and debit amounts per head or account.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using valbemexBlazor;
using valbemexCommon.Resources;
using DataAccessLib;
using valbemexBlazor.Controls;

namespace belreTec.Model
{
    public class M_ROJMEL
    {
        public DateTime VOU_DATE { get; set; }

        public short SR { get; set; }

        public short ACC_SR { get; set; }

        public string CR_VOU_TYPE { get; set; }

        public string CR_VOU_NO { get; set; }

        public string P_CR_ACC { get; set; }

        public string CR_ACC { get; set; }

        public string CR_NARRATION { get; set; }

        public decimal CR_AMT { get; set; }

        public decimal CR_DBT_AMT { get; set; }

        public decimal CR_TOT_AMT { get; set; }

        public string CR_VOU_LINK { get; set; }

        public string DR_VOU_TYPE { get; set; }

        public string DR_VOU_NO { get; set; }

        public string P_DR_ACC { get; set; }

        public string DR_ACC { get; set; }

        public string DR_NARRATION { get; set; }

        public decimal DR_AMT { get; set; }

        public decimal DR_DBT_AMT { get; set; }

        public decimal DR_TOT_AMT { get; set; }

        public string DR_VOU_LINK { get; set; }

        /// <summary>
        /// Every new instance starts with 9 here unless a caller assigns another value.
        /// </summary>
        public byte DET_ROW { get; set; } = 9;

        /// <summary>
        /// Starts as an empty string rather than null, so it can be appended to or bound without a
        /// null check.
        /// </summary>
        public string CELL_STYLE { get; set; } = "";
    }

    public class M_PNLModel
    {
        public short COMP_ID { get; set; }

        public string VIEW_OF { get; set; }

        public short SR { get; set; }

        public byte LVL_SPACE { get; set; }

        public string ACC_NAME { get; set; }

        public decimal AMOUNT { get; set; }

        public short P_HEAD_ID { get; set; }

        public string HEAD_TYPE { get; set; }

        public short ACC_HEAD_ID { get; set; }

        public Boolean EXPANDED { get; set; }

        public short ACC_ID { get; set; }

        public char H_A { get; set; }

        public short HEAD_SORT_NO { get; set; }

        public short ACC_SORT_NO { get; set; }
    }

    public class M_PNLView
    {
        public short SR_NO { get; set; }

        public string ACC_NAME_L { get; set; }

        /// <summary>
        /// The amounts in this class are nullable, so a side with nothing on a given row holds null
        /// instead of showing 0.
        /// </summary>
        public decimal? AMOUNT_L { get; set; }

        public decimal? TOT_AMT_L { get; set; }

        public string ACC_NAME_R { get; set; }

        public decimal? AMOUNT_R { get; set; }

        public decimal? TOT_AMT_R { get; set; }

        public string CELL_STYLE { get; set; } = "";
    }

    public class M_TARIJ
    {
        public short SR_NO { get; set; }

        /// <summary>
        /// Both ids are nullable, so a row can carry a head without an account or an account
        /// without a head.
        /// </summary>
        public short? ACC_HEAD_ID { get; set; }

        public short? ACC_ID { get; set; }

        public string HEAD_NAME { get; set; }

        public string ACC_CODE { get; set; }

        public string ACC_NAME { get; set; }

        public decimal OP_CR_AMT { get; set; }

        public decimal OP_DR_AMT { get; set; }

        public decimal CR_AMT { get; set; }

        public decimal DR_AMT { get; set; }

        public decimal CUR_CR_AMT { get; set; }

        public decimal CUR_DR_AMT { get; set; }
    }

    public class M_TRL_BAL
    {
        public short SR { get; set; }

        public string GAP { get; set; }

        public string HEAD_TYPE { get; set; }

        public string P_HEAD { get; set; }

        public string HEAD { get; set; }

        public string ACC_NAME { get; set; }

        public string CR_NAME { get; set; }

        public string DR_NAME { get; set; }

        public decimal OP_CR_AMT { get; set; }

        public decimal OP_DR_AMT { get; set; }

        public decimal CR_AMT { get; set; }

        public decimal DR_AMT { get; set; }

        public decimal CUR_CR_AMT { get; set; }

        public decimal CUR_DR_AMT { get; set; }

        public short P_HEAD_ID { get; set; }

        public short HEAD_ID { get; set; }

        public short ACC_ID { get; set; }

        public char HA { get; set; }

        /// <summary>
        /// LEFT and RIGHT are separate flags, and nothing here stops both from being true at once.
        /// </summary>
        public bool LEFT { get; set; }

        public bool RIGHT { get; set; }

        public string CELL_STYLE { get; set; } = "";
    }
}
