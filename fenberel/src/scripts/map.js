// The site's map script, loaded by Controls/Map.ascx with the map service's control (VEMap).
// GetMap and showJob draw the map and a booked job's legs. On NewBooking.aspx an address found for a leg
// (FindAddress by postcode, AddHomeAddress, AddCurrentAddress from the address book) is placed on the map,
// measured from the leg before it, and sent to the page (PageMethods.DistanceFound and AddLocation); the page's
// hidden btnAddRoute then brings the legs grid up to date, with the leg's distance and cost.

var map = null, mapDistanceUnit, mapRouteOptimize, currentLeg = null, notifyNewAddress = 0, legPlaces = {};

function GetMap(x, y, distanceType, mapControl, optimiseType) {
    var div = document.querySelector('[id$="myMap"]');
    mapDistanceUnit = distanceType == 1 ? VEDistanceUnit.Kilometers : VEDistanceUnit.Miles;
    mapRouteOptimize = optimiseType == 1 ? VERouteOptimize.MinimizeDistance : VERouteOptimize.MinimizeTime;
    map = new VEMap(div.id);
    if (mapControl == 2) map.HideDashboard();
    else map.SetDashboardSize(mapControl == 1 ? VEDashboardSize.Small : VEDashboardSize.Normal);
    map.LoadMap(new VELatLong(y, x), 10);
}

// latLongs: "x y" of each leg, separated by commas; descriptions: each leg's description, in the same order.
function showJob(latLongs, legCount, descriptions) {
    var points = latLongs.split(','), texts = descriptions.split(','), places = [];
    for (var i = 0; i < legCount && i < points.length; i++) {
        var place = toLatLong(points[i]);
        if (place != null) places.push(addPin(place, 'Location ' + (i + 1), texts[i]));
    }
    if (places.length > 0) map.SetMapView(places);
}

// 1: the next address placed on a leg is new to it, so the page is told of it.
function SetNotifyNewAddress(n) {
    notifyNewAddress = n;
}

// The leg that the address book's Select puts its address on.
function SetCurrentLeg(legId) {
    currentLeg = legId;
}

function FindAddress(legId, rowIndex) {
    SetNotifyNewAddress(1);
    findLegPlace(legId, window['tbFindZip' + rowIndex].GetText());
}

// The button also posts back, and the page puts the home address on the leg: AddLocation is sent its street.
function AddHomeAddress(address, x, y, legId) {
    addAddress(legId, address, x, y, address.split(', ')[0]);
}

function AddCurrentAddress(address, x, y) {
    addAddress(currentLeg, address, x, y, address);
}

// An address that has no position yet is found by the postcode in it.
function addAddress(legId, address, x, y, text) {
    var place = toLatLong(x + ' ' + y);
    if (place == null) findLegPlace(legId, address, text);
    else placeLeg(legId, text, place);
}

function findLegPlace(legId, address, text) {
    map.Find(null, address, null, null, 0, 1, false, false, false, false, function (layer, results, places) {
        if (places == null || places.length == 0) legMessage(legId, address + ': not found');
        else placeLeg(legId, text || address, places[0].LatLong);
    });
}

// Puts the leg on the map and measures the route from the leg before it (0 for the first leg).
function placeLeg(legId, text, place) {
    legPlaces[legId] = place;
    addPin(place, text, '');
    map.SetMapView(Object.keys(legPlaces).map(function (id) { return legPlaces[id]; }));
    legMessage(legId, '');
    var before = placeBefore(legId);
    if (before == null) {
        legFound(legId, text, place, 0);
        return;
    }
    var options = new VERouteOptions();
    options.DistanceUnit = mapDistanceUnit;
    options.RouteOptimize = mapRouteOptimize;
    options.RouteCallback = function (route) { legFound(legId, text, place, route.Distance); };
    map.GetDirections([before, place], options);
}

// Tells the page once any postback of the click that placed it has ended (My address also posts back).
function legFound(legId, text, place, distance) {
    if (notifyNewAddress != 1) return;
    SetNotifyNewAddress(0);
    afterPostBack(function () {
        PageMethods.DistanceFound(String(distance));
        PageMethods.AddLocation(String(place.Longitude), String(place.Latitude), text, legId, String(distance),
            function () { document.querySelector('[id$="btnAddRoute"]').click(); },
            function (error) { legMessage(legId, error.get_message()); });
    });
}

function afterPostBack(send) {
    setTimeout(function () {
        var requests = Sys.WebForms.PageRequestManager.getInstance();
        if (!requests.get_isInAsyncPostBack()) {
            send();
            return;
        }
        var ended = function () {
            requests.remove_endRequest(ended);
            send();
        };
        requests.add_endRequest(ended);
    }, 0);
}

// The place of the leg before this one in the legs grid: found on this page, or as the grid was drawn.
function placeBefore(legId) {
    var rows = document.querySelectorAll('[data-leg]');
    for (var i = 1; i < rows.length; i++)
        if (rows[i].getAttribute('data-leg') == legId) {
            var before = rows[i - 1].getAttribute('data-leg');
            return legPlaces[before] || toLatLong(rows[i - 1].getAttribute('data-latlong'));
        }
    return null;
}

// "x y" (longitude, latitude) as a place; null for none or 0 0.
function toLatLong(xy) {
    var parts = String(xy).split(' '), x = Number(parts[0]), y = Number(parts[1]);
    return isNaN(x) || isNaN(y) || (x == 0 && y == 0) ? null : new VELatLong(y, x);
}

function addPin(place, title, description) {
    var pin = new VEShape(VEShapeType.Pushpin, place);
    pin.SetTitle(title);
    pin.SetDescription(description || '');
    map.AddShape(pin);
    return place;
}

function legMessage(legId, message) {
    var row = document.querySelector('[data-leg="' + legId + '"]'), span = row.querySelector('.mapmessage');
    if (span == null) {
        span = document.createElement('span');
        span.className = 'mapmessage';
        row.appendChild(span);
    }
    span.textContent = message;
}
