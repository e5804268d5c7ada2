// The compare results grids (ToolkitGridControl): View and the row's zoom link open the object's details
// dialog (BSToolkitJS_AUTO_SEARCH.url, with the sites and the profile, plus the row's object type and
// its IDs on the left and the right site); Exclude takes the row out of its grid and lists it under the
// grid, where a click puts it back; the header check box shows or hides the grid's rows and its caption
// (ToggleGrid) the whole table; the deploy link hands the ticked rows to the server and then opens the
// deployment dialog (BSToolkitJS_COMPARE_SITES).
(function () {
    function closest(element, tagName) {
        while (element && element.tagName !== tagName) {
            element = element.parentNode;
        }
        return element;
    }

    function openDialog(url, name) {
        if (typeof modalDialog === 'function') {
            modalDialog(url, name, 1000, 700);
        } else {
            window.open(url, name);
        }
    }

    function viewRow(row) {
        if (!row || typeof BSToolkitJS_AUTO_SEARCH === 'undefined') {
            return;
        }
        openDialog(BSToolkitJS_AUTO_SEARCH.url
            + '&objType=' + encodeURIComponent(row.getAttribute('data-type') || '')
            + '&serverAlias=' + encodeURIComponent(row.getAttribute('data-type') || '')
            + '&left_ObjectId=' + encodeURIComponent(row.getAttribute('data-id') || '')
            + '&right_ObjectId=' + encodeURIComponent(row.getAttribute('data-rightid') || ''), 'compareDetails');
    }

    function excludeRow(row) {
        var master = closest(row, 'DIV');
        while (master && !/\bBSResultsMaster\b/.test(master.className)) {
            master = master.parentNode;
        }
        var list = master ? master.querySelector('.excludedItems') : null;
        row.style.display = 'none';
        if (list) {
            var item = document.createElement('a');
            item.href = '#';
            item.className = 'excludedItem';
            item.appendChild(document.createTextNode(row.getAttribute('data-name') || row.getAttribute('data-type') || '?'));
            item.onclick = function () {
                row.style.display = '';
                list.removeChild(item);
                return false;
            };
            list.appendChild(item);
        }
    }

    document.addEventListener('click', function (e) {
        var target = e.target;
        var link = closest(target, 'A');
        if (/\bsearchViewButton\b/.test(target.className)) {
            e.preventDefault();
            viewRow(closest(target, 'TR'));
        } else if (/\bexcludeButton\b/.test(target.className)) {
            e.preventDefault();
            excludeRow(closest(target, 'TR'));
        } else if (link && /\btoggleDetails\b/.test(link.className)) {
            e.preventDefault();
            viewRow(closest(link, 'TR'));
        } else if (link && /\bdeployLink\b/.test(link.className) && typeof BSToolkitJS_COMPARE_SITES !== 'undefined') {
            e.preventDefault();
            submitSelection(new Date().getTime());
        }
    });

    // The rows ticked in the grids go to the server (type~id**~name**~name, one a line), which keeps them in
    // the session for the deployment dialog; the page comes back with BSToolkitJS_OPEN_DEPLOY set.
    function submitSelection(dialogId) {
        var lines = [];
        var boxes = document.querySelectorAll('input.deploySelect');
        for (var i = 0; i < boxes.length; i++) {
            var row = closest(boxes[i], 'TR');
            if (boxes[i].checked && row && row.getAttribute('data-type')) {
                var name = row.getAttribute('data-name') || '';
                lines.push(row.getAttribute('data-type') + '~' + row.getAttribute('data-id') + '**~' + name + '**~' + name);
            }
        }
        var form = document.forms[0];
        [['deploySelection', lines.join('\r\n')], ['deployDialogId', dialogId]].forEach(function (field) {
            var input = document.createElement('input');
            input.type = 'hidden';
            input.name = field[0];
            input.value = field[1];
            form.appendChild(input);
        });
        form.submit();
    }

    document.addEventListener('DOMContentLoaded', function () {
        if (typeof BSToolkitJS_OPEN_DEPLOY !== 'undefined' && typeof BSToolkitJS_COMPARE_SITES !== 'undefined') {
            openDialog(BSToolkitJS_COMPARE_SITES.deployUrl + '&SupportsDeploy=true&DialogUniqueID=' + BSToolkitJS_OPEN_DEPLOY, 'compareDeploy');
        }
    });

    document.addEventListener('change', function (e) {
        var box = e.target;
        if (box.type === 'checkbox' && /_all$/.test(box.id || '')) {
            var table = closest(box, 'TABLE');
            var rows = table ? table.tBodies[0].rows : [];
            for (var i = 0; i < rows.length; i++) {
                rows[i].style.display = box.checked ? '' : 'none';
            }
        }
    });

    // The caption of a grid shows or hides its table.
    window.ToggleGrid = function () {
        var caption = window.event ? (window.event.target || window.event.srcElement) : null;
        var boundary = caption ? closest(caption.parentNode, 'DIV') : null;
        while (boundary && !/_divGridBoundary$/.test(boundary.id || '')) {
            boundary = closest(boundary.parentNode, 'DIV');
        }
        var master = boundary ? boundary.querySelector('.BSResultsMaster') : null;
        if (master) {
            master.style.display = master.style.display === 'none' ? '' : 'none';
        }
    };
})();
