/*!
 * @title Timer helper
 * @version 1.0
 * @author Zentevik
 */
var Timer = {
    // Calls f after ms milliseconds.
    after: function (ms, f) {
        scheduleAfter(ms, f);
    }
};
