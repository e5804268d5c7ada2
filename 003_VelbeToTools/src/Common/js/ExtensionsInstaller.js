// The installer and importer dialogs: Close closes the dialog and reloads the page that opened it, so that
// it shows what the installation changed.
function velbetoCloseInstaller() {
    if (window.opener && !window.opener.closed) {
        window.opener.location.reload();
    }
    window.close();
    return false;
}
