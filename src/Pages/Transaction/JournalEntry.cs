/*
 * Maps five routes to the same AccTranEntry form, with each page fixing its own transaction type
 * code and passing on the EntryID read from the query string. These classes render only that form
 * and keep no state apart from EntryID.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace belreTec.Pages.Transaction
{
    [Route("/journal")]
    public class JournalEntry : ComponentBase
    {
        /// <summary>
        /// EntryID is bound from the query string; /journal?EntryID=15 gives 15, and without the
        /// parameter it stays 0.
        /// </summary>
        [Parameter]
        [SupplyParameterFromQuery]
        public int EntryID { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Journal entries use the type code "JRN".
            builder.OpenComponent<AccTranEntry>(0);
            builder.AddComponentParameter(1, "TransType", "JRN");
            builder.AddComponentParameter(2, "EntryID", EntryID);
            builder.CloseComponent();
        }
    }

    [Route("/paymentbank")]
    public class PayBankEntry : ComponentBase
    {
        [Parameter]
        [SupplyParameterFromQuery]
        public int EntryID { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The bank payment route uses the type code "PAYB".
            builder.OpenComponent<AccTranEntry>(0);
            builder.AddComponentParameter(1, "TransType", "PAYB");
            builder.AddComponentParameter(2, "EntryID", EntryID);
            builder.CloseComponent();
        }
    }
    [Route("/paymentcash")]
    public class PayCashEntry : ComponentBase
    {
        [Parameter]
        [SupplyParameterFromQuery]
        public int EntryID { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The cash payment route uses the type code "PAYC".
            builder.OpenComponent<AccTranEntry>(0);
            builder.AddComponentParameter(1, "TransType", "PAYC");
            builder.AddComponentParameter(2, "EntryID", EntryID);
            builder.CloseComponent();
        }
    }
    [Route("/receiptbank")]
    public class RecBankEntry : ComponentBase
    {
        [Parameter]
        [SupplyParameterFromQuery]
        public int EntryID { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The bank receipt route uses the type code "RECB".
            builder.OpenComponent<AccTranEntry>(0);
            builder.AddComponentParameter(1, "TransType", "RECB");
            builder.AddComponentParameter(2, "EntryID", EntryID);
            builder.CloseComponent();
        }
    }
    [Route("/receiptcash")]
    public class RecCashEntry : ComponentBase
    {
        [Parameter]
        [SupplyParameterFromQuery]
        public int EntryID { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The cash receipt route uses the type code "RECC".
            builder.OpenComponent<AccTranEntry>(0);
            builder.AddComponentParameter(1, "TransType", "RECC");
            builder.AddComponentParameter(2, "EntryID", EntryID);
            builder.CloseComponent();
        }
    }
}
