// Страница-таблица: jqGrid со строками из LoadRows, поиском, показом удалённых и диалогом правки из GetEditPartial.
// opt: controller, colNames, colModel, sortname, checks, multiselect, loadAction, editAction, removeAction,
//      postData, softDelete, onEdit($form, row), remove(ids), toolbar (доп. кнопки)
syviro.grid = function (opt) {
    var c = opt.controller + '/';
    var $grid = $(opt.grid || '#grid');
    var $toolbar = $('<div class="toolbar">').insertBefore($grid);
    $toolbar.append('<input type="text" class="searchText" placeholder="Поиск" /> <button type="button" class="search">Найти</button>');
    if (opt.softDelete !== false) $toolbar.append('<label><input type="checkbox" class="showDeleted" /> Удалённые</label>');
    if (opt.editAction !== false) {
        $toolbar.append('<button type="button" class="add">Добавить</button> <button type="button" class="edit">Изменить</button>');
    }
    if (opt.removeAction !== false) $toolbar.append('<button type="button" class="remove">Удалить</button>');
    $.each(opt.toolbar || [], function (i, b) {
        $('<button type="button">').text(b.text).click(function () { b.click(selectedRows()); }).appendTo($toolbar);
    });

    $grid.jqGrid({
        url: syviro.url(c + (opt.loadAction || 'LoadRows')),
        datatype: 'json',
        mtype: 'POST',
        postData: $.extend({
            searchText: function () { return $toolbar.find('.searchText').val(); },
            isShowDeleted: function () { return $toolbar.find('.showDeleted').prop('checked') || false; },
            searchCol: opt.searchCol || 'name'
        }, opt.postData),
        colNames: opt.colNames,
        colModel: opt.colModel,
        sortname: opt.sortname || 'name',
        sortorder: 'asc',
        rowNum: 20,
        rowList: [10, 20, 50, 100],
        pager: opt.pager || '#pager',
        viewrecords: true,
        height: 'auto',
        autowidth: true,
        multiselect: opt.multiselect || false,
        singleSelectClickMode: 'selectonly',
        jsonReader: $.extend({ repeatitems: false, id: 'id' }, opt.jsonReader),
        onSelectRow: opt.onSelectRow,
        loadError: function (xhr) { alert('Не удалось загрузить строки: ' + xhr.status); },
        ondblClickRow: function (id) { edit(rowData(id)); }
    });

    function reload() { $grid.trigger('reloadGrid'); }
    function rowData(id) { return $grid.jqGrid('getLocalRow', id) || $grid.jqGrid('getRowData', id); }
    function selectedRows() {
        var ids = opt.multiselect ? $grid.jqGrid('getGridParam', 'selarrrow') : [$grid.jqGrid('getGridParam', 'selrow')];
        return $.grep(ids, function (x) { return x; }).map(function (id) { return rowData(id); });
    }

    function edit(row) {
        $.getJSON(syviro.url(c + 'GetEditPartial'), function (html) {
            if (html && html.success === false) { alert(html.message); return; }
            var $form = syviro.showDialog(html).find('form');
            syviro.fillForm($form, row);
            // выпадающие списки формы заполняются из действий ReferenceController
            var lookups = $form.find('select[data-lookup]').map(function () { return syviro.fillSelect($(this), $(this).data('lookup')); }).get();
            var ready = $.when.apply($, lookups.concat(opt.onEdit ? [opt.onEdit($form, row)] : []));
            $.when(ready).always(function () { syviro.fillForm($form, row); });
            $form.submit(function (e) {
                e.preventDefault();
                var data = opt.formData ? opt.formData($form) : syviro.formData($form);
                var saved = function (res) { syviro.handle(res, function () { syviro.closeDialog(); reload(); }); };
                syviro.check(opt.checks || [], data).done(function () {
                    if (opt.save) { opt.save($form, data, saved); return; }
                    $.post(syviro.url(c + (opt.saveAction ? opt.saveAction(row) : (opt.editAction || 'EditRow'))), data, saved);
                });
            });
        });
    }

    $toolbar.find('.search').click(reload);
    $toolbar.find('.searchText').keyup(function (e) { if (e.key === 'Enter') reload(); });
    $toolbar.find('.showDeleted').change(reload);
    $toolbar.find('.add').click(function () { edit(null); });
    $toolbar.find('.edit').click(function () {
        var rows = selectedRows();
        if (rows.length !== 1) { alert('Выберите одну строку'); return; }
        edit(rows[0]);
    });
    $toolbar.find('.remove').click(function () {
        var rows = selectedRows();
        if (rows.length === 0 || !confirm('Удалить выбранные строки?')) return;
        if (opt.remove) { opt.remove(rows, reload); return; }
        var checks = opt.removeCheck ? [{ url: c + opt.removeCheck, data: function () { return { id: rows[0].id, isDel: true }; }, message: 'Запись используется, её нельзя удалить' }] : [];
        syviro.check(checks, {}).done(function () {
            $.post(syviro.url(c + (opt.removeAction || 'RemoveRow')), { id: rows[0].id }, function (res) {
                syviro.handle(res, reload);
            });
        });
    });

    return { grid: $grid, reload: reload, selectedRows: selectedRows, edit: edit };
};

// Простая таблица строк, которые действие возвращает массивом, с диалогом правки из GetEditPartial.
// opt: controller, load(): Deferred массива строк, columns: [{name, title}], prepare($form, row) - заполнение скрытых полей,
//      formData($form) - данные для EditRow, checks, toolbar: [{text, click(row)}]
syviro.table = function ($box, opt) {
    var c = opt.controller + '/';
    var $toolbar = $('<div class="toolbar">').appendTo($box);
    var $table = $('<table class="grid-table"><thead><tr></tr></thead><tbody></tbody></table>').appendTo($box);
    $.each(opt.columns, function (i, col) { $table.find('thead tr').append($('<th>').text(col.title)); });
    $.each([['add', 'Добавить'], ['edit', 'Изменить'], ['remove', 'Удалить']], function (i, b) {
        $('<button type="button">').addClass(b[0]).text(b[1]).appendTo($toolbar);
    });
    $.each(opt.toolbar || [], function (i, b) {
        $('<button type="button">').text(b.text).click(function () { var r = current(); if (r) b.click(r, reload); }).appendTo($toolbar);
    });

    function current() {
        var $tr = $table.find('tr.selected');
        if (!$tr.length) { alert('Выберите строку'); return null; }
        return $tr.data('row');
    }

    function reload() {
        var $body = $table.find('tbody').empty();
        if (!opt.ready()) return;
        opt.load().done(function (rows) {
            $body.empty();
            $.each(rows, function (i, r) {
                var $tr = $('<tr>').data('row', r).click(function () { $body.find('tr').removeClass('selected'); $tr.addClass('selected'); });
                $.each(opt.columns, function (j, col) {
                    var v = col.format ? col.format(r) : r[col.name];
                    $tr.append($('<td>').text(v === null || v === undefined ? '' : v));
                });
                $body.append($tr);
            });
        });
    }

    function edit(row) {
        $.getJSON(syviro.url(c + 'GetEditPartial'), function (html) {
            var $form = syviro.showDialog(html).find('form');
            var lookups = $form.find('select[data-lookup]').map(function () {
                return syviro.fillSelect($(this), $(this).data('lookup'), opt.lookupData ? opt.lookupData() : null);
            }).get();
            syviro.fillForm($form, row);
            $.when.apply($, lookups).always(function () { syviro.fillForm($form, row); if (opt.prepare) opt.prepare($form, row); });
            $form.submit(function (e) {
                e.preventDefault();
                var data = opt.formData ? opt.formData($form, row) : syviro.formData($form);
                syviro.check(opt.checks || [], data).done(function () {
                    $.post(syviro.url(c + 'EditRow'), data, function (res) { syviro.handle(res, function () { syviro.closeDialog(); reload(); if (opt.changed) opt.changed(); }); });
                });
            });
        });
    }

    $toolbar.find('.add').click(function () { if (opt.ready()) edit(null); });
    $toolbar.find('.edit').click(function () { var r = current(); if (r) edit(r); });
    $toolbar.find('.remove').click(function () {
        var r = current();
        if (!r || !confirm('Удалить выбранную строку?')) return;
        $.post(syviro.url(c + 'RemoveRow'), { id: r.id }, function (res) { syviro.handle(res, function () { reload(); if (opt.changed) opt.changed(); }); });
    });
    return { reload: reload };
};
