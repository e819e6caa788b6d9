// Pages of script-driven tables and lists: File System, Module Browser, Assembly Browser, System Informations.
const { test } = require('node:test');
const assert = require('node:assert');
const { openPage } = require('./app');

const column = (page, index) => page.$$eval(`tbody tr td:nth-child(${index})`, cells => cells.map(cell => cell.textContent));

test('File System lists "/", opens a folder, leads back and sorts by size', async () => {
    const page = await openPage('FileSystem');
    await page.waitForSelector('td >> text="/usr"');
    assert.deepStrictEqual((await column(page, 3)).sort(), ['/PowerShell', '/dev', '/home', '/proc', '/tmp', '/usr']);
    assert.deepStrictEqual(await page.$$eval('th', headers => headers.map(header => header.textContent.trim())), ['Mode', 'Size', 'Name', 'CreationTime', 'LastWriteTime']);
    await page.click('a:text-is("/PowerShell")');
    await page.waitForSelector('td >> text="/PowerShell/Modules"');
    assert.deepStrictEqual(await page.$$eval('.breadcrumb-item', items => items.map(item => item.textContent)), ['Home', 'File System', 'PowerShell']);
    await page.click('th:text-is("Size")');
    assert.deepStrictEqual(await column(page, 3), ['/PowerShell/Modules', '/PowerShell/powershell.config.json']);
    await page.click('th:has-text("Size")');
    assert.deepStrictEqual(await column(page, 3), ['/PowerShell/powershell.config.json', '/PowerShell/Modules']);
    await page.click('.breadcrumb a:text-is("File System")');
    await page.waitForSelector('td >> text="/proc"');
    await page.click('text=Experimental');
    await page.click('a.dropdown-item[href="Query"]');
    await page.evaluate(() => Blazor.navigateTo('FileSystem/nope'));
    await page.waitForSelector('.alert-danger >> text=Cannot find path \'/nope\'');
    await page.click('.breadcrumb a:text-is("File System")');
    await page.waitForSelector('td >> text="/tmp"');
});

test('Module Browser lists modules, a module\'s commands and a command\'s help', async () => {
    const page = await openPage('ModuleBrowser');
    await page.waitForSelector('td >> text="Microsoft.PowerShell.Utility"');
    assert.deepStrictEqual(await page.$$eval('tbody tr', rows => rows.map(row => row.innerText.replace(/\t/g, ' '))).then(rows => rows.sort()), [
        'Microsoft.PowerShell.Host 7.0.0.0 Manifest', 'Microsoft.PowerShell.Management 7.0.0.0 Manifest',
        'Microsoft.PowerShell.Security 7.0.0.0 Manifest', 'Microsoft.PowerShell.Utility 7.0.0.0 Manifest']);
    await page.click('a:text-is("Microsoft.PowerShell.Utility")');
    await page.click('a:text-is("Get-Date")');
    await page.waitForURL('**/ModuleBrowser/Microsoft.PowerShell.Utility/Get-Date');
    await page.waitForSelector('th:text-is("Synopsis")');
    assert.strictEqual(await page.innerText('tr:has(th:text-is("Category")) td'), 'Cmdlet');
});

test('Assembly Browser lists assemblies, shows one assembly and one type', async () => {
    const page = await openPage('AssemblyBrowser');
    await page.click('a:text-is("System.Management.Automation")');
    // The thousands of exported types take a while to render.
    await page.waitForSelector('h5:text("Exported Types") + table td >> text="System.Management.Automation.PSObject"', { timeout: 90000 });
    assert.strictEqual(await page.innerText('tr:has(th:text-is("Name")) td'), 'System.Management.Automation');
    await page.evaluate(() => Blazor.navigateTo('AssemblyBrowser/System.Management.Automation/System.Management.Automation.PSObject'));
    await page.waitForSelector('h5:text("Type Details")');
    assert.strictEqual(await page.innerText('tr:has(th:text-is("FullName")) td'), 'System.Management.Automation.PSObject');
});

test('System Informations shows each tab\'s panel', async () => {
    const page = await openPage('SystemInformations');
    await page.waitForSelector('.tab-pane.active tr:has(th:text-is("PSVersion")) td >> text="7.6.10"');
    // Get-Module lists no loaded modules: the engine's commands come with the session, not from modules.
    await page.waitForFunction(() => document.querySelectorAll('.tab-pane.active h5 + table').length === 4);
    assert.deepStrictEqual(await page.$$eval('.tab-pane.active h5', titles => titles.map(title => title.textContent)),
        ['Version', 'System Variables', 'Preferences Variables', 'Loaded Modules', 'Available Modules']);
    const panels = { DotNet: 'browser-wasm', Blazor: 'WebAssembly Host Configuration', Browser: 'Description' };
    for (const [tab, text] of Object.entries(panels)) {
        await page.click(`a.nav-link:text-is("${tab}")`);
        assert.ok((await page.innerText('.tab-pane.active')).includes(text), tab);
    }
});
