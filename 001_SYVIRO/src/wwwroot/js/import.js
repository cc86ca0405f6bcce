// Страницы импорта: поля формы #importForm уходят на сервер вместе с файлом, проверка Import/AllowImport,
// загрузка в Import/<action>, опрос Import/GetProgress раз в секунду, итог в #importStatus и сообщения в #importLogs.
// opt: action, type, accept (расширения файла, по умолчанию .xlsx), line - линия выбирается в дереве подразделений
syviro.importPage = function (opt) {
    var $form = $('#importForm'), line = null, types = { 1: 'Ошибка', 2: 'Предупреждение', 3: 'Сообщение' };
    $form.append('<p><input type="file" id="importFile" accept="' + ('accept' in opt ? opt.accept : '.xlsx') + '" /> <button type="submit">Загрузить</button></p>')
        .after('<p id="importStatus"></p><ul id="importLogs"></ul>');
    $form.find('select[data-lookup]').each(function () { syviro.fillSelect($(this), $(this).data('lookup')); });
    if (opt.line) {
        $('<p>Линия: <b id="importLine">не выбрана</b></p><div id="lineTree"></div>').insertBefore($form);
        $('#lineTree').jstree({
            core: { data: function (node, callback) { $.getJSON(syviro.url('Dc/LoadDcTree'), { typeLoad: 'line' }, function (res) { callback(res.success ? res.result : []); }); } }
        }).on('select_node.jstree', function (e, d) {
            line = d.node.id.indexOf('_') > 0 ? d.node.id : null;
            $('#importLine').text(line ? d.node.text : 'не выбрана');
        });
    }

    function status(text) { $('#importStatus').text(text); }
    function done(text, logs) {
        status(text);
        $.each(logs || [], function (i, l) { $('<li>').addClass('log-' + l.type).text(l.number + '. ' + (types[l.type] || '') + ': ' + l.text).appendTo('#importLogs'); });
        $form.find('button[type=submit]').prop('disabled', false);
    }
    function poll(taskId) {
        $.getJSON(syviro.url('Import/GetProgress'), { taskId: taskId }, function (res) {
            var r = res.success ? res.result : res.message;
            if (r && typeof r === 'object') {
                if (res.success && r.progress < 100) { status('Выполнено: ' + r.progress + '%'); setTimeout(function () { poll(taskId); }, 1000); return; }
                done(r.message || (res.success ? 'Импорт завершён' : 'Импорт завершился с ошибкой'), r.logs);
            } else done(r || 'Не удалось получить прогресс импорта');
        }).fail(function () { done('Не удалось получить прогресс импорта'); });
    }

    $form.submit(function (e) {
        e.preventDefault();
        var file = $('#importFile')[0].files[0];
        if (opt.line && !line) { status('Выберите линию в дереве'); return; }
        if (!file) { status('Выберите файл'); return; }
        $('#importLogs').empty();
        var area = line ? { areaId: line.split('_')[0] } : {};
        $.getJSON(syviro.url('Import/AllowImport'), $.extend({ typeImport: opt.type }, area), function (res) {
            if (!res.success) { status('Импорт уже выполняется: ' + res.message + '%'); return; }
            var data = new FormData();
            $.each($.extend(syviro.formData($form), { type: opt.type }, line ? { lineId: line } : {}), function (k, v) { data.append(k, v); });
            data.append('file', file);
            $form.find('button[type=submit]').prop('disabled', true);
            status('Загрузка файла...');
            $.ajax({ url: syviro.url('Import/' + opt.action), type: 'POST', data: data, processData: false, contentType: false })
                .done(function (r) { if (r.success) poll(r.result); else done(r.message); })
                .fail(function (xhr) { done('Не удалось загрузить файл: ' + xhr.status); });
        });
    });
};
