// Opens pages of the started app (APP_URL, set by tests/run.sh) in headless Chromium.
const { after } = require('node:test');
const { chromium } = require('playwright-core');

const appUrl = process.env.APP_URL || 'http://127.0.0.1:5080/';
let browser;

/**
 * Opens the address (relative to the app) and waits until the app has rendered its sidebar.
 * page.logs collects what the page writes to the console.
 */
async function openPage(address) {
    browser ??= await chromium.launch({
        executablePath: process.env.CHROMIUM || '/usr/bin/chromium',
        args: ['--no-sandbox', '--disable-gpu', '--disable-quic', '--no-first-run', '--disable-background-networking',
            '--disable-component-update', '--disable-sync'],
    });
    const page = await browser.newPage({ viewport: { width: 1280, height: 800 } });
    page.logs = [];
    page.on('console', message => page.logs.push(message.text()));
    page.on('pageerror', error => page.logs.push('pageerror: ' + error.message));
    await page.goto(new URL(address, appUrl).href);
    await page.waitForSelector('nav.sidebar', { timeout: 120000 });
    return page;
}

after(() => browser?.close());

module.exports = { openPage };
