// Joins the Xterm component to xterm.js: opens a terminal in the component's element and calls
// the component back through its DotNetObjectReference.
window.xtermInterop = {
    // Returns the terminal itself; the component calls its methods through a JS object reference.
    open: (id, options, component) => {
        const terminal = new Terminal(options);
        terminal.open(document.getElementById(id));
        // A DOM event serializes to nothing useful, so only the fields the component reads are sent.
        terminal.onKey(({ domEvent }) => component.invokeMethodAsync('RaiseKeyAsync', {
            key: domEvent.key, ctrlKey: domEvent.ctrlKey, altKey: domEvent.altKey, metaKey: domEvent.metaKey
        }));
        terminal.onLineFeed(() => component.invokeMethodAsync('RaiseLineFeedAsync'));
        return terminal;
    }
};
