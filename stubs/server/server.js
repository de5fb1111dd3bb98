// Stand-in for the game's server: the real server is not part of this project. This plain Node program lets the client
// run against data files instead. It keeps no game rules of its own: its state and its answers are data.
//
// - Socket.IO (v4, default path /socket.io/): the client emits `httpRequest` with ONE string, the JSON text
//   {requestID, method ("Get"/"Post"), headers, fields: {action: <wireName>, ...; on POST also the model versions
//   i, c, a, u, t, m, g, w}}. The answer is the event `httpResponse` with ONE object
//   {requestID, statusCode, headers, response}: response is the base64 text of the gzip of the JSON Response<T>
//   {result: {status: "ok", serverIn, serverOut, ...the action's own result fields}, <models>, events: [...]}.
//   A model (i18n, con, all, user, town, map, group, wares) is sent when its version in the state is newer than the one
//   the client sent; a GET sends no versions and gets no models, but gets the headers `expires` and `etag` and a 304 with
//   an empty response when its `if-none-match` header equals the current etag.
//   Every socket is in the rooms "global" (the client assumes it starts there) and "group"; `joinRoom`/`leaveRoom`
//   with a room name change that. The server pushes `serverEvents` with ONE array of events {"$type": <name>, ...}.
// - HTTP POST /api/unity.php (the payment host, form userID and gameID) answers data/offer.json.
// - HTTP GET /images/<file> answers data/images/<file> (pictures the data links to, e.g. in the news).
//
// Data (DATA_DIR, default the folder data/ beside this file):
// - models.json: the starting state {i18n, con, all, user, town, map, group, wares}, each with its `version`.
// - actions/<wireName>.json (optional): {result: {...}, changes: {<model>: {...}}, events: [...],
//   push: [{room, events: [...]}], expires: <seconds, GET only>}. `changes` are deep-merged into the state (a null value
//   removes that member; arrays are replaced) and each changed model's version goes up by one. `events` go into the
//   answer; `push` sends events to a room as `serverEvents`. Instead of one answer, {cases: [{when: {field: value},
//   ...an answer}, ...]} picks the first case whose `when` fields all equal the request's fields (no `when`: any).
//   `statusCode: <n>` answers that HTTP status with no body; `noAnswer: true` leaves the request unanswered.
// - offer.json: the payment host's answer.
// Templates in any string of the data: "{{name}}" is the request field `name` (in offer.json the form field);
// "{{$now}}" the time now, "{{$now+3600}}" / "{{$now-60}}" seconds from now (ISO 8601 UTC); "{{$seq}}" a number that
// counts up; "{{$url}}" the server's own URL (http://127.0.0.1:<port>/); "{{$user.name}}" a value of the state (any
// model, any path). A string that is one template alone takes the value's JSON type (a field is a string); "|int",
// "|number", "|bool", "|json", "|string" after the name convert it ("{{value|bool}}": "1"/"true" is true).
// Templates inside a longer string are replaced by their text. In models.json only the $ templates mean something;
// they are filled in when the server starts.
//
// Settings: PORT (default 3000; 0 picks a free port), DATA_DIR. Listens on 127.0.0.1 and prints one line
// "server stand-in listening on http://127.0.0.1:<port>/".

'use strict';

const crypto = require('crypto');
const fs = require('fs');
const http = require('http');
const path = require('path');
const zlib = require('zlib');
const { Server } = require('socket.io');

const HOST = '127.0.0.1';
const PORT = process.env.PORT === undefined || process.env.PORT === '' ? 3000 : Number(process.env.PORT);
const DATA_DIR = path.resolve(process.env.DATA_DIR || path.join(__dirname, 'data'));
const DEFAULT_EXPIRES_SECONDS = 60;

// model name -> the field in which the client sends its version of it
const MODEL_VERSION_FIELDS = { i18n: 'i', con: 'c', all: 'a', user: 'u', town: 't', map: 'm', group: 'g', wares: 'w' };
const DEFAULT_ROOMS = ['global', 'group'];

let seq = 0;

// #region data

function readJson(file) {
  return JSON.parse(fs.readFileSync(file, 'utf8'));
}

function readOptionalJson(file) {
  return fs.existsSync(file) ? readJson(file) : null;
}

function isPlainObject(value) {
  return value !== null && typeof value === 'object' && !Array.isArray(value);
}

function getPath(object, names) {
  let value = object;
  for (const name of names) {
    if (value === null || typeof value !== 'object' || !(name in value)) return undefined;
    value = value[name];
  }
  return value;
}

function convert(value, to) {
  switch (to) {
    case undefined: return value;
    case 'string': return value === null || value === undefined ? '' : (typeof value === 'object' ? JSON.stringify(value) : String(value));
    case 'int': return parseInt(value, 10) || 0;
    case 'number': return Number(value) || 0;
    case 'bool': return value === true || value === 1 || value === '1' || String(value).toLowerCase() === 'true';
    case 'json': return typeof value === 'string' ? JSON.parse(value) : value;
    default: throw new Error('unknown template conversion |' + to);
  }
}

function lookup(name, ctx) {
  if (name.startsWith('$')) {
    const now = name.match(/^\$now\s*(?:([+-])\s*(\d+(?:\.\d+)?))?$/);
    if (now) {
      const offset = now[1] ? Number(now[2]) * (now[1] === '-' ? -1 : 1) : 0;
      return new Date(ctx.now + offset * 1000).toISOString().replace(/\.\d{3}Z$/, 'Z');
    }
    if (name === '$seq') return ++seq;
    if (name === '$url') return 'http://' + HOST + ':' + httpServer.address().port + '/';
    const value = getPath(ctx.state, name.slice(1).split('.'));
    return value === undefined ? null : value;
  }
  const value = ctx.fields[name];
  return value === undefined ? '' : value;
}

const WHOLE_TEMPLATE = /^\{\{\s*([^{}|]+?)\s*(?:\|\s*(\w+)\s*)?\}\}$/;
const ANY_TEMPLATE = /\{\{\s*([^{}|]+?)\s*(?:\|\s*(\w+)\s*)?\}\}/g;

// Fills in the templates of a data value (a copy; the data itself is not changed).
function resolve(value, ctx) {
  if (typeof value === 'string') {
    const whole = value.match(WHOLE_TEMPLATE);
    if (whole) return convert(lookup(whole[1], ctx), whole[2]);
    return value.replace(ANY_TEMPLATE, (_, name, to) => convert(lookup(name, ctx), to || 'string'));
  }
  if (Array.isArray(value)) return value.map((item) => resolve(item, ctx));
  if (isPlainObject(value)) {
    const copy = {};
    for (const [key, item] of Object.entries(value)) copy[resolve(key, ctx)] = resolve(item, ctx);
    return copy;
  }
  return value;
}

// Merges `change` into `target`: objects member by member, a null removes the member, anything else replaces.
function deepMerge(target, change) {
  for (const [key, value] of Object.entries(change)) {
    if (value === null) delete target[key];
    else if (isPlainObject(value) && isPlainObject(target[key])) deepMerge(target[key], value);
    else target[key] = value;
  }
  return target;
}

// Json.NET reads "$type" only as the first member of an object: put it first everywhere.
function typeFirst(value) {
  if (Array.isArray(value)) return value.map(typeFirst);
  if (!isPlainObject(value)) return value;
  const copy = {};
  if ('$type' in value) copy.$type = value.$type;
  for (const [key, item] of Object.entries(value)) if (key !== '$type') copy[key] = typeFirst(item);
  return copy;
}

function loadState() {
  const models = readJson(path.join(DATA_DIR, 'models.json'));
  const state = resolve(models, { now: Date.now(), fields: {}, state: {} });
  for (const name of Object.keys(MODEL_VERSION_FIELDS)) {
    if (!isPlainObject(state[name])) throw new Error('models.json: model "' + name + '" missing');
    if (typeof state[name].version !== 'number') throw new Error('models.json: model "' + name + '" has no version');
  }
  return state;
}

// The answer data of an action: its file, or the case of it that fits the request; {} when it has none.
function actionData(action, fields) {
  if (!/^[A-Za-z0-9_.-]+$/.test(action || '')) return {};
  const data = readOptionalJson(path.join(DATA_DIR, 'actions', action + '.json'));
  if (!data) return {};
  if (!Array.isArray(data.cases)) return data;
  const matching = data.cases.find((c) => !c.when
    || Object.entries(c.when).every(([name, value]) => String(fields[name]) === String(value)));
  return matching || {};
}

// #endregion

// #region requests

const state = loadState();

function header(headers, name) {
  for (const [key, value] of Object.entries(headers || {})) if (key.toLowerCase() === name) return value;
  return undefined;
}

function handleHttpRequest(io, request) {
  const serverIn = Date.now();
  const fields = request.fields || {};
  const isGet = String(request.method).toLowerCase() === 'get';
  const data = actionData(fields.action, fields);
  if (data.noAnswer) return null;
  const ctx = { now: serverIn, fields, state };

  const result = Object.assign({ status: 'ok' }, resolve(data.result || {}, ctx));

  for (const [model, change] of Object.entries(resolve(data.changes || {}, ctx))) {
    if (!(model in MODEL_VERSION_FIELDS)) throw new Error('changes of unknown model "' + model + '"');
    deepMerge(state[model], change);
    state[model].version += 1;
  }

  const body = { result };
  if (!isGet) {
    for (const [model, versionField] of Object.entries(MODEL_VERSION_FIELDS)) {
      const clientVersion = fields[versionField] === undefined ? -1 : Number(fields[versionField]);
      if (state[model].version > clientVersion) body[model] = state[model];
    }
  }
  body.events = resolve(data.events || [], ctx);

  for (const push of resolve(data.push || [], ctx)) {
    io.to(push.room).emit('serverEvents', typeFirst(push.events || []));
  }

  const headers = { 'content-type': 'application/json', 'content-encoding': 'gzip' };
  let statusCode = typeof data.statusCode === 'number' ? data.statusCode : 200;
  if (isGet) {
    // the etag hashes the answer without its times, so an unchanged answer keeps its etag
    const etag = '"' + crypto.createHash('sha1').update(JSON.stringify(typeFirst(body))).digest('hex') + '"';
    const expires = typeof data.expires === 'number' ? data.expires : DEFAULT_EXPIRES_SECONDS;
    headers.etag = etag;
    headers.expires = new Date(serverIn + expires * 1000).toUTCString();
    if (header(request.headers, 'if-none-match') === etag) statusCode = 304;
  }

  result.serverIn = serverIn / 1000;
  result.serverOut = Date.now() / 1000;
  const response = statusCode !== 200
    ? ''
    : zlib.gzipSync(Buffer.from(JSON.stringify(typeFirst(body)), 'utf8')).toString('base64');

  console.log('httpRequest ' + fields.action + ' (' + request.method + ') -> ' + statusCode);
  return { requestID: request.requestID, statusCode, headers, response };
}

function errorResponse(request, error) {
  console.error('httpRequest failed: ' + error.stack);
  const body = { result: { status: 'error', msg: String(error.message), serverIn: Date.now() / 1000, serverOut: Date.now() / 1000 }, events: [] };
  return {
    requestID: request && request.requestID,
    statusCode: 500,
    headers: { 'content-type': 'application/json', 'content-encoding': 'gzip' },
    response: zlib.gzipSync(Buffer.from(JSON.stringify(body), 'utf8')).toString('base64'),
  };
}

// #endregion

// #region servers

function handlePayment(req, res) {
  let text = '';
  req.setEncoding('utf8');
  req.on('data', (chunk) => { text += chunk; });
  req.on('end', () => {
    try {
      const fields = Object.fromEntries(new URLSearchParams(text));
      const offer = resolve(readJson(path.join(DATA_DIR, 'offer.json')), { now: Date.now(), fields, state });
      res.writeHead(200, { 'content-type': 'application/json' });
      res.end(JSON.stringify(offer));
      console.log('payment offer for userID ' + fields.userID + ', gameID ' + fields.gameID);
    } catch (error) {
      console.error('payment request failed: ' + error.stack);
      res.writeHead(500, { 'content-type': 'text/plain' });
      res.end(String(error.message));
    }
  });
}

const httpServer = http.createServer((req, res) => {
  const url = new URL(req.url, 'http://' + HOST);
  if (req.method === 'POST' && url.pathname === '/api/unity.php') {
    handlePayment(req, res);
    return;
  }
  const image = url.pathname.match(/^\/images\/([A-Za-z0-9_.-]+)$/);
  if (req.method === 'GET' && image && fs.existsSync(path.join(DATA_DIR, 'images', image[1]))) {
    res.writeHead(200, { 'content-type': 'image/' + path.extname(image[1]).slice(1) });
    res.end(fs.readFileSync(path.join(DATA_DIR, 'images', image[1])));
    return;
  }
  res.writeHead(404, { 'content-type': 'text/plain' });
  res.end('not found');
});

const io = new Server(httpServer, { allowEIO3: true, maxHttpBufferSize: 1e7 });

io.on('connection', (socket) => {
  for (const room of DEFAULT_ROOMS) socket.join(room);

  socket.on('httpRequest', (payload) => {
    let request;
    try {
      request = typeof payload === 'string' ? JSON.parse(payload) : payload;
      const answer = handleHttpRequest(io, request);
      if (answer) socket.emit('httpResponse', answer);
    } catch (error) {
      socket.emit('httpResponse', errorResponse(request, error));
    }
  });

  socket.on('joinRoom', (room) => { if (typeof room === 'string') { socket.join(room); console.log('joinRoom ' + room); } });
  socket.on('leaveRoom', (room) => { if (typeof room === 'string') { socket.leave(room); console.log('leaveRoom ' + room); } });
});

httpServer.listen(PORT, HOST, () => {
  console.log('server stand-in listening on http://' + HOST + ':' + httpServer.address().port + '/');
});

for (const signal of ['SIGINT', 'SIGTERM']) {
  process.on(signal, () => {
    io.close();
    process.exit(0);
  });
}

// #endregion
