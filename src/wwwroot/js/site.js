// Browser functions the program and its control library call.
window.getBrowserDimension = () => [window.innerHeight, window.innerWidth];
window.getSessionValue = key => sessionStorage.getItem(key);
window.setSessionValue = (key, value) => sessionStorage.setItem(key, value);
// A tab link (data-toggle="tab") only switches the pane through its own @onclick: its "#pane" href is not followed.
document.addEventListener("click", e => {
    if (e.target.closest && e.target.closest('a[data-toggle="tab"]')) e.preventDefault();
}, true);
// Saves a file sent as base64, or opens it in a new tab when lOpen is set.
window.saveFile = (fileName, base64, lOpen) => {
    const bytes = Uint8Array.from(atob(base64), c => c.charCodeAt(0));
    const url = URL.createObjectURL(new Blob([bytes], { type: "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" }));
    if (lOpen) window.open(url, "_blank");
    else {
        const a = document.createElement("a");
        a.href = url; a.download = fileName; a.click();
    }
    setTimeout(() => URL.revokeObjectURL(url), 60000);
};
