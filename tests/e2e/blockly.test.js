const { test } = require('node:test');
const assert = require('node:assert');
const { openPage } = require('./app');

// Opens /Blockly, puts the program (Blockly XML, if given) into the workspace and returns the
// Output that Run shows.
async function run(program) {
    const page = await openPage('Blockly');
    await page.waitForSelector('.blocklyDraggable', { timeout: 60000 });
    if (program) {
        await page.evaluate(xml => {
            Blockly.getMainWorkspace().clear();
            Blockly.Xml.domToWorkspace(Blockly.utils.xml.textToDom(`<xml xmlns="https://developers.google.com/blockly/xml">${xml}</xml>`), Blockly.getMainWorkspace());
        }, program);
    }
    await page.click('button:text-is("Run")');
    await page.waitForFunction(() => document.querySelector('pre').textContent !== '');
    return page.textContent('pre');
}

test('Run prints the start program\'s values', async () => {
    assert.strictEqual(await run(), '1\n2\n3\n4');
});

test('Run collects the prints of a procedure, a while loop and an if/else', async () => {
    const get = '<block type="variables_get"><field name="VAR">x</field></block>';
    const number = n => `<block type="math_number"><field name="NUM">${n}</field></block>`;
    const print = value => `<block type="text_print"><value name="TEXT">${value}</value></block>`;
    assert.strictEqual(await run(`
        <block type="procedures_callnoreturn"><mutation name="down"><arg name="x"/></mutation><value name="ARG0">${number(3)}</value></block>
        <block type="procedures_defnoreturn"><mutation><arg name="x"/></mutation><field name="NAME">down</field><statement name="STACK">
            <block type="controls_whileUntil"><field name="MODE">WHILE</field>
                <value name="BOOL"><block type="logic_compare"><field name="OP">GT</field><value name="A">${get}</value><value name="B">${number(0)}</value></block></value>
                <statement name="DO"><block type="controls_if"><mutation else="1"/>
                    <value name="IF0"><block type="logic_compare"><field name="OP">EQ</field><value name="A">${get}</value><value name="B">${number(2)}</value></block></value>
                    <statement name="DO0">${print('<block type="text"><field name="TEXT">two</field></block>')}</statement>
                    <statement name="ELSE">${print(get)}</statement>
                    <next><block type="math_change"><field name="VAR">x</field><value name="DELTA">${number(-1)}</value></block></next></block></statement></block></statement></block>`), '3\ntwo\n1');
});
