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

        public FloatModelBinder()
        {
            _baseBinder = new SimpleTypeModelBinder(typeof(float), NullLoggerFactory.Instance);
        }

        public Task BindModelAsync(ModelBindingContext bindingContext)
        {
            if (bindingContext == null)
            {
                throw new ArgumentNullException(nameof(bindingContext));
            }

            var enumerableProvider = bindingContext.ValueProvider as IEnumerableValueProvider;
            if (enumerableProvider != null)
            {
                bool success = false;

                var valueProviderResult = bindingContext.ValueProvider.GetValue(bindingContext.ModelName);
                if (valueProviderResult != ValueProviderResult.None)
                {
                    bindingContext.ModelState.SetModelValue(bindingContext.ModelName, valueProviderResult);
                    string modelState = valueProviderResult.FirstValue.Replace(".", ",");

                    float result = 0;
                    success = float.TryParse(modelState, out result);
                    bindingContext.Result = ModelBindingResult.Success(result);
                }

                if (success)
                {
                    return Task.CompletedTask;
                }
            }

            return _baseBinder.BindModelAsync(bindingContext);
        }
    }

    /// <summary>
    /// Подключает FloatModelBinder к числам float
    /// </summary>
    public class FloatModelBinderProvider : IModelBinderProvider
    {
        public IModelBinder GetBinder(ModelBinderProviderContext context)
        {
            return context.Metadata.ModelType == typeof(float) ? new FloatModelBinder() : null;
        }
    }
}
