// The extensions list: an install button opens the installer dialog (Paths.ExtensionInstaller) for the
// extension's package, with what the button carries (package URL, versions, name).
(function () {
    function openInstaller(button) {
        var installed = button.getAttribute('data-localversion') !== 'NONE';
        var version = button.getAttribute('data-version') || '';
        var query = '?downloadUrl=' + encodeURIComponent(button.getAttribute('data-url') || '')
            + '&packageVersion=' + encodeURIComponent(version)
            + (installed ? '&packageType=' + encodeURIComponent(version) + '&packageName=autoupgrade' : '&packageName=install')
            + '&image=' + encodeURIComponent(button.getAttribute('data-name') || '');
        modalDialog(BSToolkitJS_CODE.urlUIFolder + 'Common/ExtensionInstaller.aspx' + query, 'extensionInstaller', 700, 500);
    }

    document.addEventListener('click', function (e) {
        var button = e.target.closest ? e.target.closest('button[data-target="#extImportModal"]') : null;
        if (button && button.getAttribute('data-url')) {
            e.preventDefault();
            openInstaller(button);
        }
    });
})();
