// The Worker page: Run creates the worker and the service and prints the script's output.
const { test } = require('node:test');
const assert = require('node:assert');
const { openPage } = require('./app');

test('Run lists the assemblies and prints the output, a second Run reuses the service', async () => {
    const page = await openPage('Worker');
    await page.click('text=Run');
    await page.waitForSelector('li >> text=/InvokeScript\\(Get-Command -Name Get-Module\\) = /');
    assert.ok((await page.$$eval('ul >> nth=0 >> li', items => items.map(item => item.textContent))).includes('System.Management.Automation.dll'));
    const output = await page.innerText('ul >> nth=1');
    assert.match(output, /Background service created in \d+ms/);
    assert.match(output, /Cmdlet\s+Get-Module/);
    await page.click('text=Run');
    await page.waitForFunction(() => document.body.innerText.match(/\) = /g).length === 2);
    assert.strictEqual((await page.innerText('ul >> nth=1')).match(/Creating background service/g).length, 1);
});
