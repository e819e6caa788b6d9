// The Terminal page: typed lines run in PowerShell; Enter, Backspace, Tab and Ctrl+C edit the line.
const { test, before } = require('node:test');
const assert = require('node:assert');
const { openPage } = require('./app');

let page;

// The terminal's rows as shown (xterm.js draws spaces as no-break spaces), trailing blanks cut.
const screen = () => page.$$eval('.xterm-rows > div', rows =>
    rows.map(row => row.textContent.replace(/\u00a0/g, ' ').trimEnd()).join('\n').trimEnd());

// Waits until the screen shows `count` prompts and ends with an empty one, then returns it; on a
// timeout it returns the screen as it is, for the caller's assertion to show.
async function screenAtPrompt(count) {
    await page.waitForFunction(count => {
        const rows = [...document.querySelectorAll('.xterm-rows > div')].map(row => row.textContent.trim()).filter(Boolean);
        return rows.at(-1) === '>' && rows.filter(row => row.startsWith('>')).length === count;
    }, count).catch(() => {});
    return screen();
}

before(async () => {
    page = await openPage('Terminal');
    assert.match(await screenAtPrompt(1), /^PowerShell \d+\.\d+\.\d+\nCopyright .*\n>$/);
    await page.click('.xterm');
});

test('a typed command prints its output and a new prompt', async () => {
    await page.keyboard.type('Get-Verb | Select-Object -First 2');
    await page.keyboard.press('Enter');
    assert.match(await screenAtPrompt(2), /\n> Get-Verb \| Select-Object -First 2\n\nVerb .*\n-.*\nAdd .*\nClear .*\n*>$/);
});

test('empty Enter, Tab, Ctrl+C and Backspace edit the line that runs', async () => {
    await page.keyboard.press('Enter');
    await page.keyboard.type('Get-Ch');
    await page.keyboard.press('Tab');
    await page.keyboard.press('Control+C');
    // Had Ctrl+C kept the line, or Backspace left the 3 in it, this would not print 3.
    await page.keyboard.type('1+23');
    await page.keyboard.press('Backspace');
    await page.keyboard.press('Enter');
    assert.match(await screenAtPrompt(5), /\n>\n> Get-ChildItem \^C\n> 1\+2\n3\n*>$/);
});

test('arrow keys and Escape add nothing to the line that runs', async () => {
    await page.keyboard.type('1+2');
    await page.keyboard.press('ArrowLeft');
    await page.keyboard.press('Escape');
    await page.keyboard.press('Enter');
    assert.match(await screenAtPrompt(6), /\n> 1\+2\n3\n*>$/);
});
