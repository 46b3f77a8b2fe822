/*
 * XAML markup extension that resolves a value from the default SimpleIoc container. It returns one
 * instance of SubjectType, or all registered instances when IsArray is true.
 */
using System;
using System.Windows.Markup;
using GalaSoft.MvvmLight.Ioc;

namespace Fenberia.Controls.Infrastructure
{
    public class ObjectInjector : MarkupExtension
    {

        public Type SubjectType { get; set; }
        public bool IsArray { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // SubjectType must be set in the markup; otherwise an exception is thrown while the
            // XAML loads.
            if (SubjectType == null)
            {
                throw new NullReferenceException(nameof(SubjectType));
            }

            if (!IsArray)
            {
                return SimpleIoc.Default.GetInstance(SubjectType);
            }
            else
            {
                return SimpleIoc.Default.GetAllInstances(SubjectType);
            }
        }
    }
}
