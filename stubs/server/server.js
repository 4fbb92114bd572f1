// Stand-in for the loyalty service's server, which cannot be had here, with plain stand-ins for
// the shop's POS and for the SMS sender inside it. It serves the HTTP calls and the Socket.IO
// events that SolmeLor uses (see the README), keeps its state in memory from seed.json, and does
// the points and stamps arithmetic itself.
//
// Start: node server.js (PORT sets the port, 3100 by default; it listens on 127.0.0.1 only).
'use strict';
const http = require('http');
const fs = require('fs');
const path = require('path');
const querystring = require('querystring');

const seed = JSON.parse(fs.readFileSync(path.join(__dirname, 'seed.json'), 'utf8'));
const shops = seed.shops;
const members = seed.members;
const smsCodes = {};   // "admin:01011111111" -> last code texted
const pos = {};        // shop id -> { open, pending, tablet: the tablet's last D_Msg }
const temps = {};      // temp id -> { shop, point, state }
const tablets = {};    // shop id -> socket
let tempCount = 0;

const digits = (s) => String(s || '').replace(/\D/g, '');
const posOf = (shop) => pos[shop] || (pos[shop] = { open: false, pending: null, tablet: null });
const memberOf = (shop, phone) => (members[shop] || {})[digits(phone)];

function addMember(shop, phone) {
  members[shop] = members[shop] || {};
  return members[shop][digits(phone)] ||
    (members[shop][digits(phone)] = { point: 0, stamp: 0, is_agree: false, benefits: [], history: [] });
}

function addHistory(member, content, count) {
  const now = new Date();
  member.history.unshift({
    date: now.toISOString().slice(0, 10),
    time: now.toTimeString().slice(0, 5),
    content,
    content_color: content === '적립' ? '#F45B58' : '#3A7BD5',
    count: (count > 0 ? '+' : '') + count.toLocaleString('en-US'),
  });
}

// A save adds points or stamps; a stamp card whose count is reached becomes a benefit.
function save(shop, member, amount) {
  if (shop.is_point) member.point += amount;
  else {
    member.stamp += amount;
    for (const card of shop.cards) {
      if (card.count <= member.stamp && !member.benefits.some((b) => b.cards_id === card.cards_id)) {
        member.benefits.push({ name: card.name, count: card.count, cards_id: card.cards_id,
          memcards_id: 'M' + Date.now() + member.benefits.length });
      }
    }
  }
  addHistory(member, '적립', amount);
}

function signedIn(p) {
  return shops.find((s) => s.id === p.id && s.auth_code === p.auth_code);
}

const refused = { result: false, msg: '가맹점 인증 정보가 올바르지 않습니다.' };

function smsRequest(role, p) {
  const shop = shops.find((s) => digits(s[role + '_phone']) === digits(p.phone));
  if (!shop) return { result: false, msg: '등록된 ' + (role === 'admin' ? '운영자' : '부운영자') + ' 번호가 아닙니다.' };
  const code = String(Math.floor(1000 + Math.random() * 9000));
  smsCodes[role + ':' + digits(p.phone)] = code;
  console.log('[sms] ' + p.phone + ' (' + role + '): ' + code);
  return { result: true, msg: '인증번호가 발송되었습니다.' };
}

function smsCheck(role, p) {
  const shop = shops.find((s) => digits(s[role + '_phone']) === digits(p.phone));
  const key = role + ':' + digits(p.phone);
  if (!shop || !smsCodes[key] || smsCodes[key] !== p.auth) return { result: false, msg: '인증번호가 일치하지 않습니다.' };
  delete smsCodes[key];
  return { result: true, msg: '', id: shop.id, auth_code: shop.auth_code };
}

const api = {
  '/api/login/sms': (p) => smsRequest('admin', p),
  '/api/sublogin/sms': (p) => smsRequest('subadmin', p),
  '/api/login/check': (p) => smsCheck('admin', p),
  '/api/sublogin/check': (p) => smsCheck('subadmin', p),
  '/api/display': (p, shop) => ({
    result: true, list: shop.images.map((img) => ({ img })), display_text: shop.display_text,
    display_img: shop.display_img, is_point: shop.is_point, benefit: shop.benefit,
  }),
  '/api/member/point': (p, shop) => {
    const m = memberOf(shop.id, p.member_phone);
    return { result: true, point: m ? m.point : 0, point_able: shop.point_able };
  },
  '/api/member/stamp': (p, shop) => {
    const m = memberOf(shop.id, p.phone);
    return { result: true, total_stamp: m ? m.stamp : 0, list: m ? m.benefits : [] };
  },
  '/api/member/marketing': (p, shop) => {
    const m = memberOf(shop.id, p.phone);
    return { result: true, msg: '', is_new: !m, is_agree: m ? m.is_agree : false };
  },
  '/api/member/marketing/agree': (p, shop) => {
    addMember(shop.id, p.phone).is_agree = p.is_agree === 'Y';
    return { result: true, msg: '' };
  },
  '/api/member/history': (p, shop) => {
    const m = memberOf(shop.id, p.phone);
    return { result: true, list: m ? m.history : [] };
  },
  '/api/temp/realsave': (p, shop) => {
    const temp = temps[p.temp_id];
    if (!temp || temp.shop !== shop.id || temp.state !== 'open') return { result: false, msg: '적립 요청이 없습니다.' };
    temp.state = 'done';
    const m = addMember(shop.id, p.phone);
    save(shop, m, temp.point);
    return { result: true, point: temp.point, total_point: shop.is_point ? m.point : m.stamp };
  },
};

function info(shopId, data) {
  console.log('[info] ' + shopId + ' ' + JSON.stringify(data));
  if (tablets[shopId]) tablets[shopId].emit('info', data);
}

// The POS stand-in: a person or a test acts as the shop's counter program.
const posApi = {
  '/pos/open': (p, shop) => { posOf(shop.id).open = true; return { result: true }; },
  '/pos/close': (p, shop) => { posOf(shop.id).open = false; return { result: true }; },
  '/pos/state': (p, shop) => ({ result: true, pos: posOf(shop.id),
    member: p.phone ? memberOf(shop.id, p.phone) || null : undefined,
    temps: Object.keys(temps).filter((t) => temps[t].shop === shop.id).map((t) => Object.assign({ temp_id: t }, temps[t])) }),
  '/pos/approve': (p, shop) => {
    const state = posOf(shop.id);
    const req = state.pending;
    if (!req) return { result: false, msg: 'no pending request' };
    const m = addMember(shop.id, req.phone);
    if (req.type === 'save_point' || req.type === 'save_stamp') {
      const amount = parseInt(p.amount, 10);
      if (!(amount > 0)) return { result: false, msg: 'a save needs amount' };
      save(shop, m, amount);
      state.pending = null;
      info(shop.id, { is_save: true, point: amount });
    } else if (req.type === 'use_point') {
      const amount = parseInt(req.count, 10);
      if (amount > m.point) return { result: false, msg: 'balance too low' };
      m.point -= amount;
      addHistory(m, '사용', -amount);
      state.pending = null;
      info(shop.id, { is_use: true, point: amount });
    } else {
      const benefit = m.benefits.find((b) => b.memcards_id === req.memcards_id);
      if (!benefit || benefit.count > m.stamp) return { result: false, msg: 'benefit not available' };
      m.stamp -= benefit.count;
      m.benefits = m.benefits.filter((b) => b !== benefit);
      addHistory(m, '사용', -benefit.count);
      state.pending = null;
      info(shop.id, { is_use: true, point: benefit.count });
    }
    return { result: true };
  },
  '/pos/refuse': (p, shop) => {
    const state = posOf(shop.id);
    const req = state.pending;
    if (!req) return { result: false, msg: 'no pending request' };
    state.pending = null;
    info(shop.id, req.type.startsWith('save') ? { is_save: false, point: 0 } : { is_use: false, point: 0 });
    return { result: true };
  },
  '/pos/temp_save': (p, shop) => {
    const amount = parseInt(p.amount, 10);
    if (!(amount > 0)) return { result: false, msg: 'temp_save needs amount' };
    const tempId = 'T' + (++tempCount);
    temps[tempId] = { shop: shop.id, point: amount, state: 'open' };
    info(shop.id, { temp_save: true, point: amount, temp_id: tempId });
    return { result: true, temp_id: tempId };
  },
  '/pos/temp_cancel': (p, shop) => {
    for (const t of Object.values(temps)) if (t.shop === shop.id && t.state === 'open') t.state = 'cancelled';
    info(shop.id, { temp_cancel: true });
    return { result: true };
  },
};

function reply(res, status, obj) {
  res.writeHead(status, { 'Content-Type': 'application/json; charset=utf-8' });
  res.end(JSON.stringify(obj));
}

const server = http.createServer((req, res) => {
  if (req.url.startsWith('/socket.io/')) return;
  let body = '';
  req.on('data', (c) => { body += c; });
  req.on('end', () => {
    const [route, query] = req.url.split('?');
    const p = Object.assign({}, querystring.parse(query || ''), querystring.parse(body));
    console.log('[http] ' + req.method + ' ' + route + ' ' + JSON.stringify(p));
    if (route === '/sms/last') {
      const code = smsCodes[(p.role || 'admin') + ':' + digits(p.phone)];
      return reply(res, code ? 200 : 404, { phone: p.phone, code: code || null });
    }
    if (route.startsWith('/pos/')) {
      const shop = shops.find((s) => s.id === p.shop);
      if (!posApi[route] || !shop) return reply(res, 404, { result: false, msg: 'unknown shop or action' });
      return reply(res, 200, posApi[route](p, shop));
    }
    if (!api[route]) return reply(res, 404, { result: false, msg: 'not found' });
    if (route.includes('login')) return reply(res, 200, api[route](p));
    const shop = signedIn(p);
    reply(res, 200, shop ? api[route](p, shop) : refused);
  });
});

// The app's Socket.IO client (EngineIoClientDotNet 1.0.5) can stall while it upgrades from polling
// to websocket, and then neither sends nor receives until its heartbeat times out (about 40 s), so
// the tablet stays on polling here.
const io = require('socket.io')(server, { allowUpgrades: false });
io.on('connection', (socket) => {
  socket.on('shop', (data) => {
    tablets[data.shop] = socket;
    posOf(data.shop).tablet = data.D_Msg;
    console.log('[socket] shop ' + JSON.stringify(data));
  });
  socket.on('member', (data) => console.log('[socket] member ' + JSON.stringify(data)));
  socket.on('member_send', (data) => {
    console.log('[socket] member_send ' + JSON.stringify(data));
    if (data.type === 'temp_finish' || data.type === 'temp_cancel') {
      for (const t of Object.values(temps)) {
        if (t.shop === data.shop && t.state === 'open') t.state = data.type === 'temp_cancel' ? 'cancelled' : 'done';
      }
      return;
    }
    const state = posOf(data.shop);
    if (!state.open) return socket.emit('err', { msg: 'POS is not running' });
    state.pending = data;
  });
  socket.on('ping', (n) => console.log('[socket] ping ' + n));
  socket.on('disconnect', () => {
    for (const id of Object.keys(tablets)) if (tablets[id] === socket) delete tablets[id];
  });
});

const port = parseInt(process.env.PORT || '3100', 10);
server.listen(port, '127.0.0.1', () => console.log('stub server on http://127.0.0.1:' + port));
