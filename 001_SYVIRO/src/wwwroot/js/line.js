// Страница «Линии»: дерево подразделений, линии подразделения и концевое оборудование выбранной линии
syviro.linePage = function (connections) {
    var dcId = null, dcName = '', line = null;
    var $tree = $('#dcTree').jstree({
        core: {
            data: function (node, callback) {
                $.getJSON(syviro.url('Dc/LoadDcTree'), { typeLoad: 'dc' }, function (res) { callback(res.success ? res.result : []); });
            }
        }
    }).on('select_node.jstree', function (e, data) {
        dcId = data.node.id; dcName = data.node.text;
        $('#dcTitle').text(dcName);
        loadLines();
    });

    var $lines = $('#lines').jqGrid({
        datatype: 'local',
        colNames: ['', '№', 'Уник. номер', 'Наименование', 'Начало', 'Конец', 'U, кВ', 'Пролётов', 'Состояние номера', 'Подключение', '', '', ''],
        colModel: [
            { name: 'id', key: true, hidden: true },
            { name: 'sortNumber', width: 50, sorttype: 'int', align: 'right' },
            { name: 'uniqueLineId', width: 90 },
            { name: 'name', width: 220 },
            { name: 'nameFrom', width: 130 },
            { name: 'nameTo', width: 130 },
            { name: 'voltageClass', width: 60, sorttype: 'float', align: 'right' },
            { name: 'span', width: 70, sorttype: 'int', align: 'right' },
            { name: 'stateNameLineId', width: 120 },
            { name: 'typeConnection', width: 170, formatter: function (v) { return connections[v] || ''; } },
            { name: 'voltageClassId', hidden: true }, { name: 'stateLineId', hidden: true }, { name: 'dcs', hidden: true }
        ],
        sortname: 'sortNumber',
        rowNum: 1000,
        height: 'auto',
        autowidth: true,
        onSelectRow: function (id) { line = $lines.jqGrid('getLocalRow', id); loadEquipment(); }
    });

    function loadLines() {
        $.getJSON(syviro.url('Line/LoadRows'), { sidx: 'sortNum', sord: 'asc', dcLineId: dcId }, function (rows) {
            line = null;
            $lines.jqGrid('clearGridData').jqGrid('setGridParam', { data: rows }).trigger('reloadGrid');
            loadEquipment();
        });
    }

    function needDc() { if (!dcId) { alert('Выберите подразделение'); return true; } return false; }
    function needLine() { if (!line) { alert('Выберите линию'); return true; } return false; }

    function editLine(row) {
        $.getJSON(syviro.url('Line/GetEditPartial'), function (html) {
            var $form = syviro.showDialog(html).find('form');
            var $dcs = $form.find('[name=idDcs]');
            var lookups = $form.find('select[data-lookup]').map(function () { return syviro.fillSelect($(this), $(this).data('lookup')); }).get();
            $.when.apply($, lookups).always(function () {
                if (!$dcs.find('option[value="' + dcId + '"]').length) $dcs.append($('<option>').val(dcId).text(dcName));
                syviro.fillForm($form, row);
                $dcs.val(row ? row.dcs : [dcId]);
            });
            if (!row) {
                $.getJSON(syviro.url('Line/GetMaxNum'), { dcId: dcId }, function (res) { syviro.handle(res, function (n) { $form.find('[name=SortNumber]').val(n); }); });
            } else {
                $form.find('.new-line').hide();
            }
            $form.submit(function (e) {
                e.preventDefault();
                var data = syviro.formData($form);
                data.idDcs = $dcs.val() || [];
                if (data.idDcs.indexOf(dcId) < 0) data.idDcs.push(dcId);
                data.editDcId = dcId;
                var checks = [
                    { url: 'Line/IsUniqueSortNumber', data: function (d) { return { sortNumObj: d.SortNumber, dcId: dcId, id: d.Id }; }, message: 'Такой № п/п в подразделении уже есть' }
                ];
                if (data.UniqueLineID) checks.push({ url: 'Line/IsUniqueLineNumber', data: function (d) { return { numObj: d.UniqueLineID, id: d.Id }; }, message: 'Линия с таким уникальным номером уже есть' });
                if (data.Name) checks.push({ url: 'Line/IsUniqueName', data: function (d) { return { nameObj: d.Name, id: d.Id }; }, message: 'Линия с таким наименованием уже есть' });
                syviro.check(checks, data).done(function () {
                    $.ajax({ url: syviro.url('Line/EditRow'), type: 'POST', data: data, traditional: true, success: function (res) {
                        syviro.handle(res, function () { syviro.closeDialog(); loadLines(); });
                    }});
                });
            });
        });
    }

    $('#addLine').click(function () { if (!needDc()) editLine(null); });
    $('#editLine').click(function () { if (!needLine()) editLine(line); });
    $('#removeLine').click(function () {
        if (needLine() || !confirm('Удалить линию?')) return;
        $.post(syviro.url('Line/RemoveRow'), { id: line.id }, function (res) { syviro.handle(res, loadLines); });
    });
    $('#clearLine').click(function () {
        if (needLine() || !confirm('Удалить все пролёты линии?')) return;
        $.post(syviro.url('Line/ClearLine'), { lineid: line.id }, function (res) { syviro.handle(res, loadLines); });
    });
    $('#setConnection').click(function () {
        if (needLine()) return;
        $.post(syviro.url('Line/UpdateTypeConnection'), { id: line.id, conn: $('#connection').val() }, function (res) { syviro.handle(res, loadLines); });
    });
    $('#groupCalc').click(function () {
        if (needDc()) return;
        $('#calcResult').html('<p>Расчёт…</p>');
        $.getJSON(syviro.url('Calculation/GetViewCalculateGrLine'), { dcIds: dcId, typeReport: $('#groupReport').val() }, function (res) {
            $('#calcResult').html(typeof res === 'string' ? res : res.success ? res.result : res.message);
        });
    });
    $('#spans').click(function () { if (!needLine()) window.location = syviro.url('Span?id=' + line.id); });
    $('#filter').click(function () {
        $.getJSON(syviro.url('Line/GetFilterDialog'), function (res) {
            syviro.handle(res, function (html) {
                var $form = syviro.showDialog(html).find('form');
                $form.submit(function (e) {
                    e.preventDefault();
                    var f = syviro.formData($form), rules = [];
                    if (f.name) rules.push({ field: 'name', op: 'cn', data: f.name });
                    if (f.voltageClass) rules.push({ field: 'voltageClass', op: 'eq', data: f.voltageClass });
                    if (f.uniqueLineId) rules.push({ field: 'uniqueLineId', op: 'cn', data: f.uniqueLineId });
                    $lines.jqGrid('setGridParam', { search: rules.length > 0, postData: { filters: JSON.stringify({ groupOp: 'AND', rules: rules }) } }).trigger('reloadGrid');
                    syviro.closeDialog();
                });
                $form.find('.reset').click(function () {
                    $lines.jqGrid('setGridParam', { search: false }).trigger('reloadGrid');
                    syviro.closeDialog();
                });
            });
        });
    });

    // концевое оборудование
    function loadEquipment() {
        $('#equipmentTitle').text('Концевое оборудование' + (line ? ': ' + (line.name || line.nameFrom + ' - ' + line.nameTo) : ''));
        $('.equipment').each(function () {
            var $box = $(this), $body = $box.find('tbody').empty();
            if (!line) return;
            $.getJSON(syviro.url('LineEquipment/LoadLineEquipment'), { lineId: line.id, number: $box.data('position'), group: $box.find('.group').val() }, function (rows) {
                $.each(rows, function (i, r) {
                    $('<tr>').data('row', r).append(
                        $('<td>').append('<input type="checkbox" class="mark">'),
                        $('<td>').text(r.equipmentTypeName), $('<td>').text(r.equipmentName), $('<td>').text(r.dcName || ''),
                        $('<td>').text(r.codeWorkingPlace || ''), $('<td>').text(r.count), $('<td>').text(r.current || ''), $('<td>').text(r.isWork ? 'да' : 'нет')
                    ).click(function () { $body.find('tr').removeClass('selected'); $(this).addClass('selected'); }).appendTo($body);
                });
            });
        });
    }

    function editEquipment($box, row) {
        var position = $box.data('position'), group = $box.find('.group').val();
        $.getJSON(syviro.url('LineEquipment/GetEditPartial'), function (html) {
            var $form = syviro.showDialog(html).find('form');
            var $type = $form.find('[name=EquipmentTypeId]'), $equipment = $form.find('[name=EquipmentId]');
            $form.find('[name=LineId]').val(line.id);
            $form.find('[name=Position]').val(position);
            $form.find('[name=Group]').val(group);
            var loadEquipmentList = function (selected) {
                return syviro.fillSelect($equipment, 'Reference/GetListTerminalByType', { typeId: $type.val(), voltageClassId: line.voltageClassId }, selected);
            };
            syviro.fillSelect($type, 'LineEquipment/GetAllowableTypeEquipment', { lineId: line.id, number: position, group: group, idElement: row ? row.id : null }).done(function () {
                syviro.fillForm($form, row);
                if (row) loadEquipmentList(row.equipmentId);
            });
            $type.change(function () { loadEquipmentList(); });
            $form.submit(function (e) {
                e.preventDefault();
                var data = syviro.formData($form);
                var checks = data.CodeWorkingPlace ? [{ url: 'LineEquipment/IsUniqueCode', data: function (d) { return { code: d.CodeWorkingPlace, id: d.Id }; }, message: 'Такой код технического места уже есть' }] : [];
                syviro.check(checks, data).done(function () {
                    $.post(syviro.url('LineEquipment/EditRow'), data, function (res) { syviro.handle(res, function () { syviro.closeDialog(); loadEquipment(); }); });
                });
            });
        });
    }

    $('.equipment').each(function () {
        var $box = $(this);
        var current = function () { var $tr = $box.find('tr.selected'); if (!$tr.length) { alert('Выберите оборудование'); return null; } return $tr.data('row'); };
        $box.find('.group').change(loadEquipment);
        $box.find('.add').click(function () { if (!needLine()) editEquipment($box, null); });
        $box.find('.edit').click(function () { var r = current(); if (r) editEquipment($box, r); });
        $box.find('.work').click(function () {
            var r = current(); if (!r) return;
            $.post(syviro.url('LineEquipment/ChangeWorkStatus'), { id: r.id, status: !r.isWork }, function (res) { syviro.handle(res, loadEquipment); });
        });
        $box.find('.move').click(function () {
            var r = current(); if (!r) return;
            $.getJSON(syviro.url('LineEquipment/ChangeGroupTerminal'), { elemTerminalId: r.id }, function (res) { syviro.handle(res, loadEquipment); });
        });
        $box.find('.remove').click(function () {
            var r = current(); if (!r || !confirm('Удалить оборудование?')) return;
            $.post(syviro.url('LineEquipment/RemoveRow'), { id: r.id }, function (res) { syviro.handle(res, loadEquipment); });
        });
        $box.find('.removeRange').click(function () {
            var ids = $box.find('.mark:checked').closest('tr').map(function () { return $(this).data('row').id; }).get();
            if (!ids.length || !confirm('Удалить отмеченное оборудование?')) return;
            $.ajax({ url: syviro.url('LineEquipment/RemoveRangeRow'), type: 'POST', data: { ids: ids }, traditional: true, success: function (res) { syviro.handle(res, loadEquipment); } });
        });
    });
};
