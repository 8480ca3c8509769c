/*!
 * @title Label helper
 * @version 1.0
 * @author Zentevik
 */
var Labels = {
    // Shows text on the widget with the given tag.
    show: function (tag, text) {
        var w = widget(tag);
        if (w) {
            w.label = text;
        }
    }
};
