/*
 * Form models for signing in and registering, whose data annotations MVC model validation checks,
 * with Russian error messages and display names.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace SYVIRO.Models
{
    public class LoginModel
    {
        [Required(ErrorMessage = "Введите логин")]
        [Display(Name = "Логин")]
        public string UserName { get; set; }

        [Required(ErrorMessage = "Введите пароль")]
        [DataType(DataType.Password)]
        [Display(Name = "Пароль")]
        public string Password { get; set; }

        /// <summary>
        /// Has no validation attributes, so it may arrive null or empty.
        /// </summary>
        public string ReturnUrl { get; set; }
    }

    public class RegisterModel
    {
        [Required(ErrorMessage = "Введите логин")]
        [Display(Name = "Логин")]
        public string UserName { get; set; }

        [Required(ErrorMessage = "Введите адрес электронной почты")]
        [EmailAddress(ErrorMessage = "Неверный адрес электронной почты")]
        [Display(Name = "Электронная почта")]
        public string Email { get; set; }

        [Required(ErrorMessage = "Введите пароль")]
        [DataType(DataType.Password)]
        [Display(Name = "Пароль")]
        public string Password { get; set; }

        [Required(ErrorMessage = "Введите фамилию")]
        [Display(Name = "Фамилия")]
        public string LastName { get; set; }

        [Required(ErrorMessage = "Введите имя")]
        [Display(Name = "Имя")]
        public string Name { get; set; }

        /// <summary>
        /// Optional, unlike the other two name parts.
        /// </summary>
        [Display(Name = "Отчество")]
        public string MiddleName { get; set; }

        /// <summary>
        /// Nullable so that an unselected department binds as null and [Required] reports it; a
        /// plain Guid would bind to Guid.Empty and pass validation.
        /// </summary>
        [Required(ErrorMessage = "Выберите подразделение")]
        [Display(Name = "Подразделение")]
        public Guid? DcId { get; set; }
    }
}
