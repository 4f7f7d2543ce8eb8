// Opens a self-decrypting .html in headless Chromium, types the password as a user would, presses Enter and waits
// for the page to hand the file back as a download. Usage: node html5_browser.js <file.html> <password> <download dir>
// Prints the downloaded file's path, or the page's status line and exits 1. Talks to Chromium over --remote-debugging-pipe.
const { spawn } = require("child_process");
const fs = require("fs");
const os = require("os");
const path = require("path");
const url = require("url");

const [html, password, outDir] = process.argv.slice(2);
const profile = fs.mkdtempSync(path.join(os.tmpdir(), "chromium-"));
const browser = spawn("chromium", ["--headless", "--no-sandbox", "--disable-gpu", "--disable-background-networking",
  "--no-first-run", "--user-data-dir=" + profile, "--remote-debugging-pipe", "about:blank"],
  { stdio: ["ignore", "ignore", "ignore", "pipe", "pipe"] });
let nextId = 1, buffer = "";
const waiting = {}, listeners = [];
browser.stdio[4].on("error", () => {});
browser.stdio[3].on("error", () => {});
browser.stdio[4].on("data", chunk => {
  buffer += chunk.toString();
  let end;
  while ((end = buffer.indexOf("\0")) >= 0) {
    const message = JSON.parse(buffer.slice(0, end));
    buffer = buffer.slice(end + 1);
    if (message.id && waiting[message.id]) waiting[message.id](message);
    else listeners.forEach(listener => listener(message));
  }
});
function send(method, params, sessionId) {
  const id = nextId++;
  browser.stdio[3].write(JSON.stringify({ id, method, params: params || {}, sessionId }) + "\0");
  return new Promise((resolve, reject) => waiting[id] = m => m.error ? reject(new Error(method + ": " + m.error.message)) : resolve(m.result));
}
const sleep = ms => new Promise(resolve => setTimeout(resolve, ms));
function finish(code, text) {
  console.log(text);
  browser.on("exit", () => {
    fs.rmSync(profile, { recursive: true, force: true });
    process.exit(code);
  });
  browser.kill();
}
setTimeout(() => finish(1, "timeout"), 120000);

(async () => {
  fs.mkdirSync(outDir, { recursive: true });
  let downloaded = null;
  listeners.push(m => { if (m.method === "Browser.downloadProgress" && m.params.state === "completed") downloaded = m.params; });
  await send("Browser.setDownloadBehavior", { behavior: "allow", downloadPath: path.resolve(outDir), eventsEnabled: true });
  const { targetId } = await send("Target.createTarget", { url: url.pathToFileURL(path.resolve(html)).href });
  const { sessionId } = await send("Target.attachToTarget", { targetId, flatten: true });
  const evaluate = async expression => (await send("Runtime.evaluate", { expression, awaitPromise: true }, sessionId)).result.value;
  // the new tab starts on about:blank; wait until the page itself has loaded (evaluating may fail while it navigates)
  while (await evaluate("location.protocol + document.readyState").catch(() => "") !== "file:complete") await sleep(100);
  await evaluate("document.getElementById('password').focus()");
  await send("Input.insertText", { text: password }, sessionId);
  await send("Input.dispatchKeyEvent", { type: "keyDown", key: "Enter", code: "Enter", windowsVirtualKeyCode: 13 }, sessionId);
  let status = "";
  while (!downloaded && !/Wrong|failed/.test(status)) {
    await sleep(100);
    status = await evaluate("document.getElementById('status').textContent");
  }
  if (!downloaded) return finish(1, status);
  const name = await evaluate("file.name");
  finish(0, path.join(path.resolve(outDir), name));
})().catch(e => finish(1, String(e)));
