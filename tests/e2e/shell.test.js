// The app's shell: start page, sidebar, header bars, the Test and Theme pages, unknown addresses.
const { test } = require('node:test');
const assert = require('node:assert');
const { openPage } = require('./app');

const brand = page => page.locator('header .navbar-brand').innerText();

test('the app opens on "/" and the sidebar links reach every page', async () => {
    const page = await openPage('');
    await page.waitForSelector('.xterm');
    const pages = { Terminal: 'Terminal', FileSystem: 'FileSystem', ModuleBrowser: 'Module Browser', AssemblyBrowser: 'Assembly Browser',
        SystemInformations: 'System Informations', Theme: 'Theme', Settings: 'Settings' };
    for (const [address, title] of Object.entries(pages)) {
        await page.click(`nav.sidebar a[href="${address}"]`);
        await page.waitForURL('**/' + address);
        assert.strictEqual((await brand(page)).trim(), title);
    }
    await page.click('nav.sidebar a[href="Help"]');
    await page.waitForSelector('text=Sorry, there\'s nothing at this address.');
});

test('the toggle collapses and restores the sidebar, and the Experimental dropdown opens', async () => {
    const page = await openPage('Settings');
    const width = () => page.$eval('nav.sidebar', nav => nav.getBoundingClientRect().width);
    assert.strictEqual(await width(), 230);
    await page.click('text=Toogle SideBar');
    await page.waitForFunction(() => document.querySelector('nav.sidebar').getBoundingClientRect().width === 64);
    await page.click('text=Toogle SideBar');
    await page.waitForFunction(() => document.querySelector('nav.sidebar').getBoundingClientRect().width === 230);
    assert.ok(!await page.isVisible('a.dropdown-item[href="Worker"]'));
    await page.click('text=Experimental');
    for (const [address, title] of Object.entries({ Query: 'Test', Test: 'Test', GitHub: 'GitHub', Blockly: 'Blockly', Worker: 'Worker' })) {
        await page.click(`a.dropdown-item[href="${address}"]`);
        await page.waitForURL('**/' + address);
        assert.strictEqual((await brand(page)).trim(), title);
    }
});

test('Bookmarks shows its header bar', async () => {
    const page = await openPage('Bookmarks');
    assert.strictEqual((await brand(page)).trim(), 'Bookmarks');
});

test('the Test page writes each pressed key to the console', async () => {
    const page = await openPage('Test');
    await page.click('#test-container-keydown input');
    await page.keyboard.type('ab');
    await page.keyboard.press('Enter');
    for (let i = 0; i < 50 && !page.logs.includes('Enter'); i++) {
        await page.waitForTimeout(100);
    }
    assert.deepStrictEqual(page.logs.filter(line => ['a', 'b', 'Enter'].includes(line)), ['a', 'b', 'Enter']);
});

test('a shade clicked on the Theme page recolours the primary-coloured parts', async () => {
    const page = await openPage('Theme');
    const shade = page.locator('.app-theme-color-item').nth(4);
    const colour = await shade.evaluate(item => getComputedStyle(item).backgroundColor);
    await shade.click();
    await page.click('text=Experimental');
    await page.click('a.dropdown-item[href="Query"]');
    const run = await page.waitForSelector('.btn-primary');
    assert.strictEqual(await run.evaluate(button => getComputedStyle(button).backgroundColor), colour);
});
