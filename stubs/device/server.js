// Stand-in for the QuadaVel PRO+ device (no device exists here): the REST API on port 80 and
// Socket.IO on port 8080 of 127.0.0.1, answering only what the wizard asks for.
// The device's facts come from the command line, e.g.
//   node server.js --ssid QuadaVel-PRO --version 6.3.30.267 --type pro --mac 00:11:22:33:44:55
// The registration-code check (POST vh/reg) is a licence check: it refuses every code.
var http = require('http');

var device = { ssid: '', version: '', region: '', serial: '', type: '', subtype: '', mac: '' };
var args = process.argv.slice(2);
for (var i = 0; i + 1 < args.length; i += 2) {
    device[args[i].replace(/^--/, '')] = args[i + 1];
}

function json(res, value) {
    res.writeHead(200, { 'Content-Type': 'application/json' });
    res.end(JSON.stringify(value));
}

var routes = {
    'GET /network': function (req, res) { json(res, { ssid: device.ssid }); },
    'GET /info': function (req, res) {
        json(res, { version: device.version, region: device.region, serial: device.serial, type: device.type, subtype: device.subtype });
    },
    'GET /mac': function (req, res) { json(res, { mac: device.mac }); },
    // As the device answers a code that is not valid for it.
    'POST /vh/reg': function (req, res) { res.writeHead(200, { 'Content-Type': 'text/plain' }); res.end('INVALID KEY'); }
};

// The wizard's Basic credentials are accepted as they come.
http.createServer(function (req, res) {
    req.resume();
    req.on('end', function () {
        var route = routes[req.method + ' ' + req.url.split('?')[0]];
        if (route) {
            route(req, res);
        } else {
            res.writeHead(404);
            res.end();
        }
    });
}).listen(80, '127.0.0.1');

var socketServer = http.createServer();
require('socket.io')(socketServer);
socketServer.listen(8080, '127.0.0.1', function () {
    console.log('QuadaVel device stand-in on 127.0.0.1:80 and :8080', JSON.stringify(device));
});
