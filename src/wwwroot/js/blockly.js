// The Blockly workspace of the Blockly page (src/Pages/Blockly.razor.cs), over the blockly npm
// package copied to lib/blockly/.
window.BlocklyFunctions = {
    // Builds the workspace in the page's div with its hidden toolbox and loads its start program.
    createDemoWorkspace: function (blocklyDiv, toolbox, startBlocks) {
        // Blockly's sounds and images come from the local copy, not from Blockly's web site.
        const workspace = Blockly.inject(blocklyDiv, { toolbox: toolbox, media: 'lib/blockly/media/' });
        Blockly.Xml.domToWorkspace(startBlocks, workspace);
    },
    // The workspace (the one injected last) as Blockly XML text.
    getXML: function () {
        return Blockly.Xml.domToText(Blockly.Xml.workspaceToDom(Blockly.getMainWorkspace()));
    }
};
