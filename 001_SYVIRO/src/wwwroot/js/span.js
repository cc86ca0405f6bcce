// Страница «Пролёты» линии: пролёты, их препятствия, рельеф и условия замера
syviro.spanPage = function (lineId) {
    var span = null;
    if (!lineId) { $('#lineHistory').text('Линия не выбрана: откройте пролёты со страницы «Линии»'); return; }
    $.getJSON(syviro.url('Span/LoadHistoryLine'), { lineId: lineId }, function (res) {
        syviro.handle(res, function (items) { $('#lineHistory').text(items.map(function (x) { return x.text; }).join(' / ')); });
    });

    var $spans = $('#spans').jqGrid({
        datatype: 'local',
        colNames: ['', '№', 'Опора 1', 'Опора 2', 'Длина, м', 'Провод', 'Проводов', 'Фаза', 'Местность', 'H1, м', 'H2, м', 'Отм. 1, м', 'Отм. 2, м',
            'Широта', 'Ориентация', 'Гололёд', 'Ветер', 'Препятствий', 't зад., °C', '', '', '', ''],
        colModel: [
            { name: 'id', key: true, hidden: true },
            { name: 'sortNumber', width: 40, sorttype: 'int', align: 'right' },
            { name: 'numberSupport1', width: 70 }, { name: 'numberSupport2', width: 70 },
            { name: 'lengthSpan', width: 70, align: 'right' }, { name: 'markWire', width: 110 }, { name: 'countWire', width: 70, align: 'right' },
            { name: 'phase', width: 50 }, { name: 'name', width: 140 },
            { name: 'heightSupport1', width: 60, align: 'right' }, { name: 'heightSupport2', width: 60, align: 'right' },
            { name: 'altitude1', width: 70, align: 'right' }, { name: 'altitude2', width: 70, align: 'right' },
            { name: 'geographicLatitude', width: 60, align: 'right' }, { name: 'orientationSpan', width: 80, align: 'right' },
            { name: 'indexAreaIce', width: 70 }, { name: 'indexAreaDownWind', width: 60 }, { name: 'countBarrier', width: 85, align: 'right' },
            { name: 'temperatureNormingValue', width: 80, align: 'right' },
            { name: 'wireId', hidden: true }, { name: 'typeTerrainId', hidden: true }, { name: 'idRegionSteel', hidden: true }, { name: 'idWindRegion', hidden: true }
        ],
        sortname: 'sortNumber',
        rowNum: 1000,
        height: 'auto',
        autowidth: true,
        onSelectRow: function (id) {
            span = $spans.jqGrid('getLocalRow', id);
            $('#spanTitle').text('Пролёт ' + span.numberSupport1 + ' - ' + span.numberSupport2);
            barriers.reload(); reliefs.reload(); meterings.reload();
        }
    });

    function loadSpans() {
        $.getJSON(syviro.url('Span/LoadRows'), { sidx: 'number', sord: 'asc', lineId: lineId }, function (rows) {
            var selected = span ? span.id : null;
            $spans.jqGrid('clearGridData').jqGrid('setGridParam', { data: rows }).trigger('reloadGrid');
            span = null;
            if (selected && $.grep(rows, function (r) { return r.id === selected; }).length) $spans.jqGrid('setSelection', selected);
            else { barriers.reload(); reliefs.reload(); meterings.reload(); }
        });
    }

    function editSpan(row) {
        $.getJSON(syviro.url('Span/GetEditPartial'), function (html) {
            var $form = syviro.showDialog(html).find('form');
            var lookups = $form.find('select[data-lookup]').map(function () { return syviro.fillSelect($(this), $(this).data('lookup')); }).get();
            $.when.apply($, lookups).always(function () { syviro.fillForm($form, row); });
            $form.find('[name=LineId]').val(lineId);
            if (!row) $form.find('[name=SortNumber]').val($spans.jqGrid('getGridParam', 'records') + 1);
            $form.submit(function (e) {
                e.preventDefault();
                $.post(syviro.url('Span/EditRow'), syviro.formData($form), function (res) { syviro.handle(res, function () { syviro.closeDialog(); loadSpans(); }); });
            });
        });
    }

    $('#addSpan').click(function () { editSpan(null); });
    $('#editSpan').click(function () { if (span) editSpan(span); else alert('Выберите пролёт'); });
    $('#removeSpan').click(function () {
        if (!span || !confirm('Удалить пролёт?')) return;
        $.post(syviro.url('Span/RemoveRow'), { id: span.id }, function (res) { syviro.handle(res, loadSpans); });
    });

    var ready = function () { return !!span; };
    var spanId = function ($form) { $form.find('[name=SpanId]').val(span.id); };
    var rows = function (controller, param) {
        return function () { return $.getJSON(syviro.url(controller + '/LoadRows'), { sidx: 'distance', sord: 'asc', spanId: span.id, param: param ? param() : '' }); };
    };

    var barriers = syviro.table($('#barriers'), {
        controller: 'Barrier', ready: ready, load: rows('Barrier'), prepare: spanId, changed: loadSpans,
        formData: function ($form) {
            var data = syviro.formData($form);
            if (/^[0-]*$/.test(data.ReliefId)) delete data.ReliefId;
            return data;
        },
        lookupData: function () { return { spanId: span.id }; },
        columns: [
            { name: 'type', title: 'Тип' }, { name: 'distance', title: 'Расстояние, м' }, { name: 'heightObject', title: 'Высота, м' },
            { name: 'heightObjectSeaLevel', title: 'Отметка, м' }, { name: 'distanceWireAndObject', title: 'До провода, м' },
            { name: 'height', title: 'Допустимый габарит, м' }, { name: 'strIType', title: 'Ток' }, { name: 'strTemperatureNorming', title: 'Температура' }
        ]
    });
    var reliefs = syviro.table($('#reliefs'), {
        controller: 'Relief', ready: ready, load: rows('Relief'), prepare: spanId,
        columns: [{ name: 'distance', title: 'Расстояние, м' }, { name: 'height', title: 'Отметка, м' }]
    });
    var meterings = syviro.table($('#meterings'), {
        controller: 'MeteringConditionPoint', ready: ready, load: rows('MeteringConditionPoint', function () { return $('#meteringType').val(); }),
        prepare: function ($form, row) {
            spanId($form);
            if (!row) $form.find('[name=DateMetering]').val(new Date().toLocaleDateString('ru-RU'));
        },
        // вторая точка уходит, только если она задана; у новой точки - временный идентификатор
        formData: function ($form, row) {
            var data = syviro.formData($form);
            if (!data['Points[1].Distance']) {
                $.each(['Id', 'Distance', 'Height', 'Altitude'], function (i, k) { delete data['Points[1].' + k]; });
            } else {
                if (!data['Points[1].Id']) data['Points[1].Id'] = row ? '' : crypto.randomUUID();
                if (row) data['Points[1].MeteringConditionsId'] = row.id;
            }
            if (!data['Points[0].Id']) delete data['Points[0].Id'];
            if (row) data['Points[0].MeteringConditionsId'] = row.id;
            return data;
        },
        columns: [
            { name: 'dateMetering', title: 'Дата' }, { name: 'tAir', title: 'tвозд, °C' }, { name: 'vWind', title: 'Ветер, м/с' }, { name: 'directionWind', title: 'Направление, °' },
            { name: 'amperage', title: 'Ток, А' }, { name: 'weather', title: 'Воздух' },
            { name: 'sizeMidSpanH1', title: 'Высота 1, м' }, { name: 'altitudeH1', title: 'Отметка 1, м' },
            { name: 'sizeMidSpanH2', title: 'Высота 2, м' }, { name: 'altitudeH2', title: 'Отметка 2, м' },
            { name: 'tWire', title: 'tпр, °C' }, { name: 'beginVoltage', title: 'σ0' },
            { name: 'using_', title: 'Используется', format: function (r) { return r.using_ ? 'да' : 'нет'; } }
        ],
        toolbar: [{
            text: 'Рассчитать tпр и σ0',
            click: function (row, reload) {
                $.getJSON(syviro.url('Calculation/GetMetetringParam'), { meteringId: row.id, withTempWire: true }, function (res) { syviro.handle(res, reload); });
            }
        }, {
            text: 'Использовать в расчёте',
            click: function (row, reload) {
                $.getJSON(syviro.url('MeteringConditionPoint/ChangedUsingMetering'), { id: row.id, spanId: span.id, flag: !row.using_ }, function (res) { syviro.handle(res, reload); });
            }
        }]
    });
    $('#meteringType').change(meterings.reload);

    // расчёты: ответ Success(разметка) или Error(разметка диалога ошибки _LayoutErrorDlg)
    function show(path, data) {
        $('#calcResult').html('<p>Расчёт…</p>');
        $.ajax({ url: syviro.url(path), data: data, traditional: true, dataType: 'json' }).done(function (res) {
            if (typeof res === 'string') $('#calcResult').html(res);
            else if (res.success) $('#calcResult').html(res.result);
            else $('#calcResult').html(typeof res.message === 'string' && res.message.indexOf('<') >= 0 ? res.message : $('<p class="validation">').text(res.message));
        });
    }
    function needSpan() { if (!span) { alert('Выберите пролёт'); return true; } return false; }
    $('#calcSpan').click(function () { if (!needSpan()) show('Calculation/GetViewCalculateSpan', { spanId: span.id, isUsedAltitude: true, tempWire: 0 }); });
    $('#calcLine').click(function () { show('Calculation/GetViewCalculateLine', { lineId: lineId, isUsedAltitude: true }); });
    $('#calcLineEx').click(function () { show('Calculation/GetViewCalculateLineEx', { lineId: lineId }); });
    $('#lineDtn').click(function () { show('Calculation/GetViewCalcLineDtn', { lineId: lineId, spanId: span ? span.id : null }); });
    $('#terminals').click(function () { show('Calculation/GetViewTerminalEquipment', { lineId: lineId, pue: false }); });
    $('#terminalsPue').click(function () { show('Calculation/GetViewTerminalEquipment', { lineId: lineId, pue: true }); });
    $('#overloadLine').click(function () {
        var t = prompt('Допустимая температура провода, °C', '90');
        if (t) show('Calculation/GetViewOverloadCalcLine', { lineId: lineId, wireTemperature: t });
    });
    $('.report').click(function () {
        if ($(this).data('span') && needSpan()) return;
        window.location = syviro.url('Excel/' + $(this).data('report') + '?' + $.param({ lineId: lineId, spanId: span ? span.id : '', isUsedAltitude: true }));
    });
    $('#minCurrents').click(function () {
        $.getJSON(syviro.url('Calculation/GetMinCurrents'), { lineId: lineId, spanId: span ? span.id : null }, function (res) {
            syviro.handle(res, function (rows) {
                var $t = $('<table class="grid-table"><tr><th>Ток</th><th>Температура воздуха, °C</th><th>Ток, А</th></tr></table>');
                $.each(rows, function (i, r) { $t.append($('<tr>').append($('<td>').text(r.typeCurrent === 2 ? 'ДДТН' : 'АДТН'), $('<td>').text(r.temperature), $('<td>').text(Math.round(r.current)))); });
                $('#calcResult').empty().append('<h3>Наименьшие токи линии</h3>', $t);
            });
        });
    });
    $('#pointsWire').click(function () {
        if (needSpan()) return;
        $.getJSON(syviro.url('Calculation/GetPointsWire'), { spanId: span.id, isUseAltitude: true, typeGr: 'source', isRecalcParam: false }, function (res) {
            syviro.handle(res, function (r) {
                var xs = r.points.map(function (p) { return p.x; }), ys = r.points.map(function (p) { return p.y; });
                var minX = Math.min.apply(null, xs), maxX = Math.max.apply(null, xs), minY = Math.min.apply(null, ys), maxY = Math.max.apply(null, ys);
                var sx = function (x) { return 10 + (x - minX) / ((maxX - minX) || 1) * 580; }, sy = function (y) { return 190 - (y - minY) / ((maxY - minY) || 1) * 180; };
                var path = r.points.map(function (p) { return sx(p.x).toFixed(1) + ',' + sy(p.y).toFixed(1); }).join(' ');
                $('#calcResult').html('<h3>Кривая провода</h3><svg width="600" height="200" class="wire-curve"><polyline fill="none" stroke="#2c4a6b" stroke-width="2" points="' + path + '"/></svg>' +
                    '<p>Расстояние до земли в середине пролёта: ' + r.lengthToEarth.toFixed(2) + ' м, наименьшее: ' + r.minLengthToEarth.toFixed(2) + ' м</p>');
            });
        });
    });
    $('#overloadSpan').click(function () {
        if (needSpan()) return;
        $.getJSON(syviro.url('Calculation/GetOverloadCalcPartial'), function (html) {
            var $form = syviro.showDialog(html).find('form');
            $.getJSON(syviro.url('Span/GetListSpanMeteringConditions'), { spanId: span.id, worstIncluded: true }, function (items) {
                $.each(items, function (i, item) { $form.find('[name=conditionId]').append($('<option>').val(item.id).text(item.text)); });
            });
            $form.submit(function (e) {
                e.preventDefault();
                $.getJSON(syviro.url('Calculation/GetOverloadCalcSpan'), $.extend({ spanId: span.id }, syviro.formData($form)), function (res) {
                    syviro.handle(res, function (r) { $form.find('.overload-current').text(r.overloadCurrent.toFixed(0)); });
                });
            });
        });
    });
    loadSpans();
};
