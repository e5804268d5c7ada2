// The compare details dialog: the page writes one <ConfigTag> element per column (LeftValue, RightValue,
// IsDifferent, DisplayName) into a table; this turns each into a row of the column's name and its value on
// the left and the right site, a differing row marked with the class "different".
(function () {
    function render() {
        // The parser moves the unknown elements out of the page's table, so the rows go into a table of their own.
        var tags = Array.prototype.slice.call(document.getElementsByTagName('ConfigTag'));
        var table = document.createElement('table');
        if (tags.length) {
            tags[0].parentNode.insertBefore(table, tags[0]);
        }
        tags.forEach(function (tag) {
            var row = document.createElement('tr');
            row.className = tag.getAttribute('IsDifferent') === 'Different' ? 'different' : 'same';
            ['DisplayName', 'LeftValue', 'RightValue'].forEach(function (name) {
                var cell = document.createElement('td');
                cell.appendChild(document.createTextNode(tag.getAttribute(name) || ''));
                row.appendChild(cell);
            });
            table.appendChild(row);
            tag.parentNode.removeChild(tag);
        });
    }
    document.addEventListener('DOMContentLoaded', render);
})();
