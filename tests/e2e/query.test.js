// The Query page: Run, Clear, and the runner exported to JavaScript.
const { test } = require('node:test');
const assert = require('node:assert');
const { openPage } = require('./app');

async function run(page, script) {
    await page.fill('#queryBuilder', script);
    await page.click('text=Run');
    await page.waitForFunction(() => document.querySelector('#results').value !== '');
    return page.inputValue('#results');
}

test('Run shows the script output in Results and Clear empties both fields', async () => {
    const page = await openPage('Query');
    assert.strictEqual(await page.inputValue('#queryBuilder'), '$PSVersionTable | Out-String');
    await page.click('text=Run');
    await page.waitForFunction(() => document.querySelector('#results').value !== '');
    assert.match(await page.inputValue('#results'), /PSVersion\s+7\.6\.10/);
    assert.match(await run(page, 'Get-Verb | Select-Object -First 3 | Out-String'), /\nAdd .*\nClear .*\nClose .*\n/);
    await page.click('text=Clear');
    assert.deepStrictEqual([await page.inputValue('#queryBuilder'), await page.inputValue('#results')], ['', '']);
});

test('a failing script leaves the page working, and JavaScript can run scripts', async () => {
    const page = await openPage('Query');
    assert.match(await run(page, 'Get-Item /nope | Out-String'), /Cannot find path '\/nope'/);
    assert.match(await run(page, '1 +* 2'), /You must provide a value expression/);
    assert.strictEqual(await run(page, '"after"'), 'after');
    assert.strictEqual(await page.evaluate(() => DotNet.invokeMethodAsync('PowerShellBlazorWasm.Demo', 'InvokeScriptAsync', '1+1')), '2');
});
