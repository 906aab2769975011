// The script of Loyality.aspx. It calls the page methods as ASP.NET AJAX does: POST JSON, the answer in "d".
var forms = { // each template's fields: element id -> column of its procedures and attribute of its XML
  points: { Tempcode: 'template_cd', Tempname: 'template_name', txtFromDate: 'from_date', txtToDate: 'to_date', fromAmount: 'from_amount' },
  conversion: { conversionCode: 'template_cd', TextBox1: 'template_name', txtloyalfromdt: 'from_date', txtloyaltodt: 'to_date', conversionPoints: 'points', conversionAmount: 'amount' },
  utilization: { utilizationCode: 'template_cd', TextBox2: 'template_name', txtutilisedfrmdt: 'from_date', txtutilisedtodt: 'to_date' }
};

function el(id) { return document.getElementById(id); }
function say(text) { message.textContent = text; }

function call(method, args, done) {
  fetch('Loyality.aspx/' + method, { method: 'POST', headers: { 'Content-Type': 'application/json' }, body: JSON.stringify(args) })
    .then(r => r.json().then(j => r.ok ? done(j.d) : say(j.Message)));
}

// The XML of a save, its attributes quoted with $, which the page method turns back into ".
function xml(name, values, inner) {
  return '<' + name + Object.keys(values).map(k => ' ' + k + '=$' + String(values[k]).replace(/&/g, '&amp;').replace(/</g, '&lt;') + '$').join('')
    + '>' + (inner || '') + '</' + name + '>';
}

// Fills a table with the rows, a header of their columns first; a click on a row hands it to pick.
function table(id, rows, pick) {
  el(id).innerHTML = rows.length ? '<tr><th>' + Object.keys(rows[0]).join('</th><th>') + '</th></tr>' : '';
  rows.forEach(r => {
    var tr = el(id).insertRow();
    Object.values(r).forEach(v => tr.insertCell().textContent = v ?? '');
    tr.onclick = () => pick(r);
  });
}

function values(form) { var v = {}; for (var id in forms[form]) v[forms[form][id]] = el(id).value; return v; }
function load(form, row) { for (var id in forms[form]) el(id).value = row[forms[form][id]] ?? ''; }

function newTemplate(form) {
  load(form, {});
  call('Gettempcode', { Tablename: 'LOYALITY_' + form.toUpperCase() }, d => el(Object.keys(forms[form])[0]).value = d);
  if (form == 'points') { editing(false); pointsServices('', {}); }
  if (form == 'utilization') { RadioFlatPercentage_0.checked = true; txtflat.value = Txtpercentage.value = ''; flatOrPercentage(); }
}

function save(form, method, xml, list) {
  call(method, { _XML_STRING: xml }, n => { say(n + ' saved'); if (n != '0') { newTemplate(form); list(); } });
}

function show(section) {
  document.querySelectorAll('.section').forEach(s => s.style.display = s.id == section ? 'block' : 'none');
  if (section == 'exclusion') { groups(exclusionGroup); listExclusion(); }
  else if (!el(Object.keys(forms[section])[0]).value) newTemplate(section);
  if (section == 'points') groups(pointsGroup);
  return false;
}

function groups(select) {
  call('GetserviceGroups', { flag: 'A', groupId: '' }, d =>
    select.innerHTML = '<option></option>' + d.map(g => '<option value="' + g.service_group_id + '">' + g.service_group_name + '</option>').join(''));
}

function services(id, group, cells) {
  call('Getservices', { srvgroupId: group }, d => el(id).innerHTML = d.map(s => '<tr>' + cells(s) + '</tr>').join(''));
}

// Points: a from-amount and the points of each chosen service of a group.
function editing(on) { Tempname.style.display = on ? 'none' : ''; txtEditTempname.style.display = on ? '' : 'none'; }

function pointsServices(group, points) {
  pointsGroup.value = group;
  services('pointsServices', group, s => '<td>' + s.service_name + '</td><td><input data-id="' + s.service_id + '" value="' + (points[s.service_id] ?? '') + '"></td>');
}

function savePoints() {
  var v = values('points');
  if (txtEditTempname.style.display != 'none') v.template_name = txtEditTempname.value;
  var points = [...document.querySelectorAll('#pointsServices input')].filter(i => i.value);
  save('points', 'SaveLoyalityPointMapping', xml('ROOT', v, points.map(i => xml('SERVICE', { service_id: i.dataset.id, points: i.value })).join('')), listPoints);
}

function listPoints() {
  call('GetLoyalityPoints', {}, d => table('pointsList', d, r => call('Gettemplatedataassign', { tempcode: r.template_cd, _flag: 'E' }, rows => {
    var points = {};
    rows.forEach(p => points[p.service_id] = p.points);
    load('points', rows[0]);
    txtEditTempname.value = rows[0].template_name;
    editing(true);
    pointsServices(rows[0].service_group_id, points);
  })));
  return false;
}

function validatePoints() {
  call('ValidateLoyalityPoints', { Flag: Tempcode.value, Fromamount: fromAmount.value }, d =>
    say(d.length ? 'The from amount is already used by ' + d.map(t => t.template_name).join(', ') : ''));
}

// Conversion: how many points make how much money.
function saveConversion() { save('conversion', 'SaveLoyalityConversionMapping', xml('ROOT', values('conversion')), listConversion); }

function listConversion() {
  call('GetLoyalityPointsconversion', {}, d => table('conversionList', d, r =>
    call('LoyalityPointConverse', { tempcodeConvese: r.template_cd }, rows => load('conversion', rows[0]))));
  return false;
}

// Utilization: a flat amount or a percentage, only the chosen one shown.
function flatOrPercentage() {
  var flat = RadioFlatPercentage_0.checked;
  lblflat.style.display = txtflat.style.display = flat ? '' : 'none';
  lblpercentage.style.display = Txtpercentage.style.display = flat ? 'none' : '';
}

function saveUtilization() {
  var v = values('utilization'), flat = RadioFlatPercentage_0.checked;
  v.utilization_type = flat ? 'F' : 'P';
  v.utilization_value = flat ? txtflat.value : Txtpercentage.value;
  save('utilization', 'SaveLoyalityUtilizationMapping', xml('ROOT', v), listUtilization);
}

function listUtilization() {
  call('GetLoyalityUtilization', {}, d => table('utilizationList', d, r =>
    call('LoyalityPointutilizationedit', { tempcodeUtilization: r.template_cd }, rows => {
      var flat = rows[0].utilization_type == 'F';
      load('utilization', rows[0]);
      el('RadioFlatPercentage_' + (flat ? 0 : 1)).checked = true;
      txtflat.value = flat ? rows[0].utilization_value : '';
      Txtpercentage.value = flat ? '' : rows[0].utilization_value;
      flatOrPercentage();
    })));
  return false;
}

// Exclusion: the services of a group, those excluded from loyalty checked.
function listExclusion() {
  call('GetExclusionTestEdit', {}, excluded => {
    table('exclusionList', excluded, r => { exclusionGroup.value = r.service_group_id; listExclusion(); });
    services('exclusionServices', exclusionGroup.value, s => '<td><input type="checkbox" data-id="' + s.service_id + '"'
      + (excluded.some(e => e.service_id == s.service_id) ? ' checked' : '') + '></td><td>' + s.service_name + '</td>');
  });
}

function saveExclusion() {
  var checked = [...document.querySelectorAll('#exclusionServices :checked')].map(i => xml('SERVICE', { service_id: i.dataset.id }));
  call('SaveEXclusionXml', { _XML_STRING: xml('ROOT', { service_group_id: exclusionGroup.value }, checked.join('')) }, n => { say(n + ' excluded'); listExclusion(); });
}
