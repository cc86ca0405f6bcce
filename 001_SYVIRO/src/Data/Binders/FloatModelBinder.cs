/*
 * Binds float and double values, nullable ones included, so that a dot or a comma can be the
 * decimal separator. Values from an IEnumerableValueProvider have "." replaced by "," and are
 * parsed as a double with the current culture. The result is then converted to the underlying
 * target type. If no value exists or parsing fails, the request goes to a SimpleTypeModelBinder
 * built for the original type. FloatModelBinderProvider creates this binder only for those four
 * model types.
 */
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.ModelBinding.Binders;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.Threading.Tasks;

namespace SYVIRO.Data.Binders
{
    public class FloatModelBinder : IModelBinder
    {
        private SimpleTypeModelBinder _baseBinder;
        private Type _type;

        public FloatModelBinder(Type type)
        {
            // This is the non-nullable conversion target: float? becomes float, so the parsed
            // double is converted to float.
            _type = Nullable.GetUnderlyingType(type) ?? type;
            // This is the fallback binder, built with the original, possibly nullable type and a
            // logger factory that records nothing.
            _baseBinder = new SimpleTypeModelBinder(type, NullLoggerFactory.Instance);
        }

        public Task BindModelAsync(ModelBindingContext bindingContext)
        {
            if (bindingContext == null)
            {
                throw new ArgumentNullException(nameof(bindingContext));
            }

            // Only providers of this kind get the separator handling. Any other provider goes
            // straight to the fallback.
            var enumerableProvider = bindingContext.ValueProvider as IEnumerableValueProvider;
            if (enumerableProvider != null)
            {
                bool success = false;

                var valueProviderResult = bindingContext.ValueProvider.GetValue(bindingContext.ModelName);
                if (valueProviderResult != ValueProviderResult.None)
                {
                    // The raw value is recorded before parsing, so ModelState holds the submitted
                    // text even when parsing fails.
                    bindingContext.ModelState.SetModelValue(bindingContext.ModelName, valueProviderResult);
                    // For example, "2.5" becomes "2,5" before being parsed with the current
                    // culture.
                    string valueText = valueProviderResult.FirstValue.Replace(".", ",");

                    double result = 0;
                    success = double.TryParse(valueText, out result);
                    if (success)
                        bindingContext.Result = ModelBindingResult.Success(Convert.ChangeType(result, _type));
                }

                if (success)
                {
                    return Task.CompletedTask;
                }
            }

            // This is reached when there is no value, parsing fails, or the provider is not
            // enumerable.
            return _baseBinder.BindModelAsync(bindingContext);
        }
    }

    /// <summary>
    /// Подключает FloatModelBinder к числам float и double, в том числе допускающим null
    /// </summary>
    public class FloatModelBinderProvider : IModelBinderProvider
    {
        public IModelBinder GetBinder(ModelBinderProviderContext context)
        {
            var type = Nullable.GetUnderlyingType(context.Metadata.ModelType) ?? context.Metadata.ModelType;
            // Returning null for any other type lets MVC try the next provider. The original
            // ModelType is passed so the binder keeps its nullability.
            return type == typeof(float) || type == typeof(double) ? new FloatModelBinder(context.Metadata.ModelType) : null;
        }
    }
}
