// The module's common client script: the small app namespace its screens call.
var app = window.app || {};
app.utils = app.utils || {
    // The text of an error reply, or a general message.
    getErrorInfo: function (json) {
        return (json && (json.ErrorMessage || json.OriginalErrorText)) || 'The agent could not be reached.';
    }
};
app.api = app.api || {
    route: {
        // Routes answered in the page: "version" reports the agent connected when the form names one.
        get: function (route, data, callback) {
            if (route === 'version') {
                callback({ success: !!(data && data.agentUrl) });
            }
        }
    }
};
window.app = app;
