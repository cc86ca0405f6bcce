// Общие функции страниц SYVIRO
var syviro = {
    // Открывает диалог с разметкой, полученной от GetEditPartial
    showDialog: function (html) {
        $('#dialog').html(html).prop('hidden', false);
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
    }
};
