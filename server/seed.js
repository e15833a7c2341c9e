// Wipes the app's classes and loads the demo data, dated from the day it runs: node server/seed.js
// With --if-empty it does nothing when the database already holds a hosted event.
const zlib = require('zlib');
const cfg = require('./config.json');
const url = (process.env.WELROTOR_PARSE_URL || cfg.serverURL).replace(/\/$/, '');
const head = { 'X-Parse-Application-Id': cfg.appId, 'X-Parse-Master-Key': cfg.masterKey };

async function call(method, path, body, type = 'application/json') {
    const res = await fetch(url + path, { method, headers: { ...head, 'Content-Type': type },
        body: body === undefined || Buffer.isBuffer(body) || typeof body == 'string' ? body : JSON.stringify(body) });
    const json = await res.json();
    if (!res.ok) throw new Error(`${method} ${path}: ${JSON.stringify(json)}`);
    return json;
}
const add = (cls, rows) => Promise.all(rows.map(r => call('POST', '/classes/' + cls, r).then(o => o.objectId)));
const upload = async (name, data, type) => ({ __type: 'File', ...await call('POST', '/files/' + name, data, type) });

// A w x h PNG of one colour
function png(w, h, [r, g, b]) {
    const chunk = (t, d) => {
        const len = Buffer.alloc(4), crc = Buffer.alloc(4), td = Buffer.concat([Buffer.from(t), d]);
        len.writeUInt32BE(d.length); crc.writeUInt32BE(zlib.crc32(td));
        return Buffer.concat([len, td, crc]);
    };
    const ihdr = Buffer.alloc(13);
    ihdr.writeUInt32BE(w, 0); ihdr.writeUInt32BE(h, 4); ihdr.set([8, 2, 0, 0, 0], 8);
    const line = Buffer.concat([Buffer.from([0]), Buffer.from(Array(w).fill([r, g, b]).flat())]);
    return Buffer.concat([Buffer.from([137, 80, 78, 71, 13, 10, 26, 10]), chunk('IHDR', ihdr),
        chunk('IDAT', zlib.deflateSync(Buffer.concat(Array(h).fill(line)))), chunk('IEND', Buffer.alloc(0))]);
}
const image = (name, i) => upload(name, png(64, 48, [60 + i * 40 % 190, 120, 200 - i * 30 % 150]), 'image/png');

async function main() {
    if (process.argv.includes('--if-empty') && (await call('GET', '/classes/HostedEvent?limit=1')).results.length)
        return console.log(`Kept the data of ${url} (node server/seed.js reloads the demo)`);
    for (const { className } of (await call('GET', '/schemas')).results)
        if (!className.startsWith('_')) {
            await call('DELETE', '/purge/' + className);
            await call('DELETE', '/schemas/' + className);
        }
    const now = new Date();
    const date = d => ({ __type: 'Date', iso: d.toISOString() });
    const at = (days, h) => { const d = new Date(now); d.setDate(d.getDate() + days); d.setHours(h, 0, 0, 0); return d; };
    const inH = h => new Date(now.getTime() + h * 3600000);

    const logo = await image('logo.png', 0);
    const [hosted] = await add('HostedEvent', [{ name: 'Convención WelroTor', date: date(at(0, 9)), canregister: true,
        canShareMedia: true, canUploadMedia: true, logoUrl: logo.url }]);
    const people = [['ASIST01', 'Ana Asistente', false, 'asistente'], ['ADMIN01', 'Óscar Staff', true, 'staff'],
        ['ASIST02', 'Bruno Díaz', false, 'asistente'], ['ASIST03', 'Carla Méndez', false, 'asistente'],
        ['ASIST04', 'Diego Ruiz', false, 'asistente'], ['PONENTE01', 'Elena Vidal', false, 'ponente']];
    const users = await add('UserToken', people.map(([token, name, admin, role]) => ({ token, name, admin, role, HostedEventId: hosted })));
    const rooms = await add('EventLocation', ['Auditorio principal', 'Sala A', 'Sala B'].map(Name => ({ Name })));
    const ev = (Name, Notes, from, to, Spc, room, more) => ({ Name, Notes, Date: date(from), EndDate: date(to), Done: false,
        EnableStars: false, Spc, Location: rooms[room], QRCode: '', IsEvent: true, HasExpositor: false, IsOptional: false,
        HostedEventId: hosted, ...more });
    const rated = { EnableStars: true };
    const events = await add('Event', [
        ev('Registro y bienvenida', 'Entrega de gafetes y bienvenida.', inH(-1), inH(3), 'Comité organizador', 0, { QRCode: 'QR-001' }),
        ev('Conferencia magistral', 'El futuro de los eventos conectados.', at(1, 9), at(1, 10), 'Elena Vidal', 0, { QRCode: 'QR-002', HasExpositor: true }),
        ev('Taller de fotografía', 'Trae tu teléfono.', at(1, 12), at(1, 14), 'Luis Gómez', 1, { QRCode: 'QR-003' }),
        ev('Clausura', 'Cierre y entrega de reconocimientos.', at(2, 17), at(2, 18), 'Comité organizador', 0, { QRCode: 'QR-004' }),
        ev('Panel de innovación', 'Mesa de expertos.', inH(-27), inH(-26), 'Marta Ríos', 0, { ...rated, HasExpositor: true }),
        ev('Taller de redes', 'Práctica guiada.', inH(-5), inH(-4), 'Pablo Sanz', 1, rated),
        ev('Recorrido opcional', 'Visita guiada a la ciudad.', inH(-3), inH(-2), 'Guía local', 2, { ...rated, IsOptional: true })]);
    const rating = (e, name, u, Rate) => ({ ItemId: events[e], UserID: users[u], ItemName: name, UserName: people[u][1], Rate, Rated: true });
    await add('ItemUserRating', [rating(4, 'Panel de innovación', 2, 5), rating(4, 'Panel de innovación', 3, 4),
        rating(4, 'Panel de innovación', 4, 5), rating(5, 'Taller de redes', 2, 3), rating(5, 'Taller de redes', 3, -1)]);
    await add('Attendance', [[4, 2], [4, 3], [5, 2], [0, 4]].map(([e, u]) => ({ TodoItemId: events[e], UserId: users[u],
        AttendanceDate: date(inH(-1)), HostedEventId: hosted })));
    await add('Comment', [{ UserId: users[2], Subject: 'Aplicación', ForExponent: false, EventId: '', Content: 'Muy útil la agenda.', HostedEventId: hosted },
        { UserId: users[3], Subject: 'Otro', ForExponent: false, EventId: '', Content: 'Falta señalización a la Sala B.', HostedEventId: hosted },
        { UserId: users[2], Subject: 'evento', ForExponent: true, EventId: events[1], Content: '¿Habrá presentación descargable?', HostedEventId: hosted }]);
    const program = await upload('programa.txt', 'Programa de la Convención WelroTor\n', 'text/plain');
    const map = await image('mapa.png', 1);
    await add('File', [{ Name: 'Programa', FileUrl: program.url, HostedEventId: hosted }, { Name: 'Mapa de salas', FileUrl: map.url, HostedEventId: hosted }]);
    const pics = [];
    for (let i = 0; i < 7; i++) pics.push(await image(`foto${i + 1}.png`, i + 2));
    const video = await upload('video.mp4', Buffer.alloc(64), 'video/mp4');
    const albums = await add('PhotoGroup', [{ Title: 'Inauguración', Preview: pics[0].url, HostedEventId: hosted },
        { Title: 'Talleres', Preview: pics[4].url, HostedEventId: hosted }]);
    await add('Media', [...pics.map((Media, i) => ({ Media, Group: albums[i < 4 ? 0 : 1], Type: 'image' })),
        { Media: video, Group: albums[0], Type: 'video' }]);
    const photos = [];
    for (let i = 0; i < 18; i++) photos.push({ Photo: await image(`galeria${i + 1}.png`, i) });
    await add('Photos', photos);
    // MessagePage asks for the messages of the hosted event, so they carry its HostedEventId
    const msg = (Title, Content, Topics) => ({ Title, Content, Topics, HostedEventId: hosted });
    await add('Message', [msg('Bienvenidos', 'La convención comienza hoy en el auditorio principal.', ['general']),
        msg('Tu gafete', 'Ana, recoge tu gafete en el registro.', ['ASIST01']),
        msg('Asistentes', 'La comida se sirve a las 14:00.', ['asistente']),
        msg('Privado', 'Mensaje para otro usuario.', ['ASIST02'])]);
    await call('PUT', '/config', { params: { StartDate: at(-1, 9).toISOString(), RatingsLimit: 3 } });
    console.log(`Seeded ${url}: hosted event ${hosted}, attendee token ASIST01, admin token ADMIN01, ${events.length} events`);
}
main().catch(e => { console.error(e.message); process.exit(1); });
