// A stand-in for the map service's control (the Bing / Virtual Earth map control that admin.aspx's map settings
// choose), which can't be had here. The site's nginx config serves this folder at /mapcontrol/, and
// Controls/Map.ascx loads it in the service's place. It has only what the site's map script (scripts/map.js)
// calls: a map drawn as a plain box with its pins, a geocoder that finds a UK postcode district in a small
// table of its own, and a route whose distance is the great-circle distance between its points.

var VEDashboardSize = { Normal: 'normal', Small: 'small' };
var VEDistanceUnit = { Miles: 'mi', Kilometers: 'km' };
var VERouteOptimize = { MinimizeTime: 'time', MinimizeDistance: 'distance' };
var VEShapeType = { Pushpin: 'pushpin' };

function VELatLong(latitude, longitude) {
    this.Latitude = latitude;
    this.Longitude = longitude;
}

function VEShape(type, latLong) {
    this.type = type;
    this.latLong = latLong;
    this.title = '';
    this.description = '';
}
VEShape.prototype.SetTitle = function (title) { this.title = title; };
VEShape.prototype.SetDescription = function (description) { this.description = description; };

function VERouteOptions() {
    this.DistanceUnit = VEDistanceUnit.Miles;
    this.RouteOptimize = VERouteOptimize.MinimizeTime;
    this.RouteCallback = null;
}

// Postcode districts (outward codes) with the latitude and longitude of their middle.
var VEPostcodeDistricts = {
    AB10: [57.14, -2.11], B1: [52.48, -1.90], BA1: [51.38, -2.36], BD1: [53.79, -1.75], BN1: [50.83, -0.14],
    BS1: [51.45, -2.59], CB1: [52.20, 0.13], CF10: [51.48, -3.18], CM24: [51.89, 0.24], CV1: [52.41, -1.51],
    DE1: [52.92, -1.48], E1: [51.52, -0.06], EC1A: [51.52, -0.10], EH1: [55.95, -3.19], G1: [55.86, -4.25],
    GU1: [51.24, -0.57], HD1: [53.65, -1.78], HG1: [54.00, -1.54], HU1: [53.74, -0.33], HX1: [53.72, -1.86],
    L1: [53.40, -2.98], LE1: [52.63, -1.13], LS1: [53.80, -1.55], LU1: [51.88, -0.42], M1: [53.48, -2.24],
    MK9: [52.04, -0.76], N1: [51.54, -0.10], NE1: [54.97, -1.61], NG1: [52.95, -1.15], NR1: [52.63, 1.30],
    OX1: [51.75, -1.26], PL1: [50.37, -4.14], PO1: [50.80, -1.09], RG1: [51.45, -0.97], RH6: [51.15, -0.18],
    S1: [53.38, -1.47], SE1: [51.50, -0.09], SG4: [51.95, -0.28], SO14: [50.90, -1.40], SW1A: [51.50, -0.14],
    TW6: [51.47, -0.45], W1: [51.51, -0.14], WC2: [51.51, -0.12], WF1: [53.68, -1.50], YO1: [53.96, -1.08]
};

// The place of the last UK postcode in the text (or of the text itself as a district); null when not in the table.
function VEFindPostcode(text) {
    var upper = String(text).toUpperCase(), district = null, m, full = /([A-Z]{1,2}[0-9][A-Z0-9]?) ?[0-9][A-Z]{2}\b/g;
    while ((m = full.exec(upper)) != null) district = m[1];
    if (district == null && /^[A-Z]{1,2}[0-9][A-Z0-9]?$/.test(upper.trim())) district = upper.trim();
    var place = district == null ? null : VEPostcodeDistricts[district];
    return place ? new VELatLong(place[0], place[1]) : null;
}

function VEMap(id) {
    this.div = document.getElementById(id);
    this.shapes = [];
    this.dashboard = VEDashboardSize.Normal;
    this.center = new VELatLong(0, 0);
    this.zoom = 1;
}

VEMap.prototype.SetDashboardSize = function (size) { this.dashboard = size; };
VEMap.prototype.HideDashboard = function () { this.dashboard = null; };

VEMap.prototype.LoadMap = function (center, zoom) {
    this.center = center;
    this.zoom = zoom;
    this.draw();
};

VEMap.prototype.AddShape = function (shape) {
    this.shapes.push(shape);
    this.draw();
};

// Centres the map on the places and zooms out until they all show.
VEMap.prototype.SetMapView = function (latLongs) {
    var lat = 0, lon = 0, i;
    for (i = 0; i < latLongs.length; i++) { lat += latLongs[i].Latitude; lon += latLongs[i].Longitude; }
    this.center = new VELatLong(lat / latLongs.length, lon / latLongs.length);
    for (this.zoom = 12; this.zoom > 1; this.zoom--) {
        for (i = 0; i < latLongs.length && this.inView(latLongs[i]); i++);
        if (i == latLongs.length) break;
    }
    this.draw();
};

// Finds where (a postcode); calls back (layer, results, places, hasMore, error) with places null when not found.
VEMap.prototype.Find = function (what, where, findType, layer, startIndex, count, showResults, createResults, disambiguation, setBestMapView, callback) {
    var found = VEFindPostcode(where);
    setTimeout(function () {
        callback(layer, null, found == null ? null : [{ Name: where, LatLong: found }], false, found == null ? 'not found' : null);
    }, 0);
};

// Calls options.RouteCallback with a route whose Distance (to 0.1) runs from place to place along great circles.
VEMap.prototype.GetDirections = function (locations, options) {
    var radius = options.DistanceUnit == VEDistanceUnit.Kilometers ? 6371.0 : 3958.8, distance = 0, rad = Math.PI / 180;
    for (var i = 1; i < locations.length; i++) {
        var a = locations[i - 1], b = locations[i];
        var h = Math.pow(Math.sin((b.Latitude - a.Latitude) * rad / 2), 2) +
            Math.cos(a.Latitude * rad) * Math.cos(b.Latitude * rad) * Math.pow(Math.sin((b.Longitude - a.Longitude) * rad / 2), 2);
        distance += 2 * radius * Math.asin(Math.sqrt(h));
    }
    setTimeout(function () { options.RouteCallback({ Distance: Math.round(distance * 10) / 10 }); }, 0);
};

// Pixels a degree of longitude at this zoom; latitude is scaled by the cosine of the centre's latitude.
VEMap.prototype.scale = function () { return Math.pow(2, this.zoom) * 256 / 360; };

VEMap.prototype.position = function (latLong) {
    var s = this.scale();
    return {
        x: this.div.clientWidth / 2 + (latLong.Longitude - this.center.Longitude) * s * Math.cos(this.center.Latitude * Math.PI / 180),
        y: this.div.clientHeight / 2 - (latLong.Latitude - this.center.Latitude) * s
    };
};

VEMap.prototype.inView = function (latLong) {
    var p = this.position(latLong);
    return p.x >= 0 && p.y >= 0 && p.x <= this.div.clientWidth && p.y <= this.div.clientHeight;
};

// The box: a border, the dashboard's zoom buttons, and a labelled dot for each pin in view.
VEMap.prototype.draw = function () {
    var map = this, div = this.div;
    div.innerHTML = '';
    div.style.border = '1px solid #888';
    div.style.background = '#eef3e8';
    div.style.overflow = 'hidden';
    if (this.dashboard != null) {
        var bar = document.createElement('div');
        bar.style.position = 'absolute';
        bar.style.left = bar.style.top = '4px';
        ['+', '-'].forEach(function (label) {
            var b = document.createElement('button');
            b.type = 'button';
            b.textContent = label;
            if (map.dashboard == VEDashboardSize.Small) b.style.fontSize = '9px';
            b.onclick = function () { map.zoom = Math.max(1, map.zoom + (label == '+' ? 1 : -1)); map.draw(); };
            bar.appendChild(b);
        });
        div.appendChild(bar);
    }
    this.shapes.forEach(function (shape) {
        if (!map.inView(shape.latLong)) return;
        var p = map.position(shape.latLong), pin = document.createElement('div');
        pin.className = 'pushpin';
        pin.style.position = 'absolute';
        pin.style.left = Math.round(p.x - 4) + 'px';
        pin.style.top = Math.round(p.y - 4) + 'px';
        pin.style.whiteSpace = 'nowrap';
        pin.innerHTML = '<span style="display:inline-block;width:8px;height:8px;border-radius:4px;background:#c00"></span> ';
        pin.appendChild(document.createTextNode(shape.title));
        pin.title = shape.description.replace(/<[^>]*>/g, ' ');
        div.appendChild(pin);
    });
};
