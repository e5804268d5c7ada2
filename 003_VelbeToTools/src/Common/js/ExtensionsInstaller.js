// The installer and importer dialogs: Close closes the dialog and reloads the page that opened it, so that
// it shows what the installation changed.
function velbetoCloseInstaller() {
    if (wopener && !wopener.closed) {
        wopener.location.reload();
    }
    return CloseDialog();
}
