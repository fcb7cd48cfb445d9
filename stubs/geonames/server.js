// Stand-in for the GeoNames timezone web service (ws.geonames.org/timezone), which can't be
// reached here. Start it, then run the program with http_proxy=http://127.0.0.1:8087: requests
// arrive in proxy form and are answered from lat and lng, with the zone from tz-lookup, the
// country from the system's tzdata tables and the offsets and time from Intl.
const http = require("http");
const fs = require("fs");
const tzlookup = require("@photostructure/tz-lookup");

const PORT = 8087;

function readTab(file, keyColumn, valueColumn) {
  const map = new Map();
  for (const line of fs.readFileSync("/usr/share/zoneinfo/" + file, "utf8").split("\n")) {
    if (line.startsWith("#") || !line.trim()) continue;
    const cols = line.split("\t");
    map.set(cols[keyColumn], cols[valueColumn]);
  }
  return map;
}

const countryOfZone = readTab("zone.tab", 2, 0);
const countryName = readTab("iso3166.tab", 0, 1);

// Offset of the zone at the given date in hours, from a "GMT+05:30" style name.
function offsetHours(zone, date) {
  const name = new Intl.DateTimeFormat("en-US", { timeZone: zone, timeZoneName: "longOffset" })
    .formatToParts(date).find((p) => p.type === "timeZoneName").value;
  const m = /^GMT([+-])(\d\d):(\d\d)$/.exec(name);
  if (!m) return 0;
  return (m[1] === "-" ? -1 : 1) * (Number(m[2]) + Number(m[3]) / 60);
}

function hoursText(h) {
  return Number.isInteger(h) ? h.toFixed(1) : String(h);
}

// Current local time in the zone as yyyy-MM-dd HH:mm.
function localTime(zone, date) {
  const parts = {};
  const format = new Intl.DateTimeFormat("en-US", {
    timeZone: zone, hourCycle: "h23", year: "numeric", month: "2-digit", day: "2-digit",
    hour: "2-digit", minute: "2-digit",
  });
  for (const p of format.formatToParts(date)) parts[p.type] = p.value;
  return `${parts.year}-${parts.month}-${parts.day} ${parts.hour}:${parts.minute}`;
}

function coordinate(text) {
  return text === null || text.trim() === "" ? NaN : Number(text);
}

function timezoneXml(zone) {
  const now = new Date();
  const year = now.getUTCFullYear();
  const gmtOffset = offsetHours(zone, new Date(Date.UTC(year, 0, 1)));
  const dstOffset = offsetHours(zone, new Date(Date.UTC(year, 6, 1)));
  const code = countryOfZone.get(zone) || "";
  return "<geonames>\n<timezone>\n" +
    `<countryCode>${code}</countryCode>\n` +
    `<countryName>${countryName.get(code) || ""}</countryName>\n` +
    `<timezoneId>${zone}</timezoneId>\n` +
    `<dstOffset>${hoursText(dstOffset)}</dstOffset>\n` +
    `<gmtOffset>${hoursText(gmtOffset)}</gmtOffset>\n` +
    `<rawOffset>${hoursText(Math.min(gmtOffset, dstOffset))}</rawOffset>\n` +
    `<time>${localTime(zone, now)}</time>\n` +
    "</timezone>\n</geonames>\n";
}

http.createServer((req, res) => {
  const url = new URL(req.url, "http://ws.geonames.org");
  if (url.pathname !== "/timezone") {
    res.writeHead(404, { "Content-Type": "text/plain" });
    res.end("not found\n");
    return;
  }
  let zone;
  try {
    zone = tzlookup(coordinate(url.searchParams.get("lat")), coordinate(url.searchParams.get("lng")));
  } catch (e) {
    res.writeHead(400, { "Content-Type": "text/plain" });
    res.end("invalid lat or lng\n");
    return;
  }
  res.writeHead(200, { "Content-Type": "text/xml; charset=UTF-8" });
  res.end(timezoneXml(zone));
}).listen(PORT, "127.0.0.1", () => console.log(`GeoNames stand-in on 127.0.0.1:${PORT}`));
