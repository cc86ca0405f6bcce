// Общие функции страниц SYVIRO
var syviro = {
    root: '/',

    url: function (path) {
        return syviro.root + path;
    },

    // Открывает диалог с разметкой, полученной от GetEditPartial
    showDialog: function (html) {
        $('#dialog').html(html).prop('hidden', false);
        $('#dialog .cancel').click(syviro.closeDialog);
        return $('#dialog');
    },

    closeDialog: function () {
        $('#dialog').prop('hidden', true).empty();
    },

    // Ответ контроллера вида {success, result|message}
    handle: function (data, onSuccess) {
        if (data && data.success) {
            if (onSuccess) onSuccess(data.result);
        } else {
            alert(data && data.message ? data.message : 'Произошла непредвиденная ошибка.');
        }
    },

    // Заполняет выпадающий список из действия, возвращающего Success(ListItem[])
    fillSelect: function ($select, path, data, selected) {
        return $.getJSON(syviro.url(path), data || {}, function (res) {
            var items = res && res.success ? res.result : (res || []);
            $select.find('option:not([value=""])').remove();
            $.each(items, function (i, item) {
                $select.append($('<option>').val(item.id).text(item.text));
            });
            if (selected !== undefined && selected !== null) $select.val(String(selected));
        });
    },

    // Значения формы: флажки как true/false, пустые Id не передаются
    formData: function ($form) {
        var data = {};
        $form.find('[name]').each(function () {
            if (this.type === 'checkbox') data[this.name] = this.checked;
            else if (this.type === 'radio') { if (this.checked) data[this.name] = $(this).val(); }
            else if (!(this.name === 'Id' && !$(this).val())) data[this.name] = $(this).val();
        });
        return data;
    },

    // Заполняет поля формы [data-row] значениями строки таблицы
    fillForm: function ($form, row) {
        $form.find('[data-row]').each(function () {
            var value = row ? row[$(this).data('row')] : undefined;
            if (value === undefined || value === null) return;
            if (this.type === 'checkbox') this.checked = String(value).toLowerCase() === 'true';
            else $(this).val(String(value));
        });
    },

    // Проверки перед сохранением: [{url, value(data), message}]; 409 - отказ
    check: function (checks, data) {
        var d = $.Deferred();
        (function next(i) {
            if (i >= checks.length) { d.resolve(); return; }
            var c = checks[i];
            $.ajax({ url: syviro.url(c.url), data: c.data(data) })
                .done(function (res) {
                    if (res && (res.success === false || res.result === false)) { alert(c.message); d.reject(); } else next(i + 1);
                })
                .fail(function () { alert(c.message); d.reject(); });
        })(0);
        return d.promise();
    }
};
