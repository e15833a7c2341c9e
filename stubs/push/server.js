// Stand-in for Urban Airship's push API: POST /api/push with a Basic Authorization header is recorded
// (printed with its audience and alert) and answered 202; without the header, 401.
const http = require('http');
const port = Number(process.env.UA_PORT || 1338);

http.createServer((req, res) => {
  let body = '';
  req.on('data', chunk => body += chunk);
  req.on('end', () => {
    if (req.method !== 'POST' || req.url !== '/api/push') {
      res.writeHead(404).end();
    } else if (!/^Basic \S+/.test(req.headers.authorization || '')) {
      res.writeHead(401).end('{"ok":false}');
    } else {
      const push = JSON.parse(body || '{}');
      console.log(`push to ${JSON.stringify(push.audience)}: ${push.notification && push.notification.alert}`);
      res.writeHead(202, { 'Content-Type': 'application/json' }).end('{"ok":true}');
    }
  });
}).listen(port, '127.0.0.1', () => console.log(`push stand-in on http://127.0.0.1:${port}/`));
