/*
 * Exposes localized strings from the Resx resource manager to WPF, both through a string indexer
 * and through dynamic member access on a shared instance. Both lookup routes go through the
 * single-string GetResourceString, which builds candidate keys and passes them to the params
 * overload; that overload returns the first non-empty value for the current culture.
 * ChangeResource sets that static culture, updates open windows and the base font, and broadcasts
 * the new culture through the MVVM Light messenger so subscribers can refresh.
 */
using GalaSoft.MvvmLight.Messaging;
using Localization.Resx;
using NCLog;
using System;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using Fenberia.Controls.Helpers;

namespace Fenberia.Controls
{
    public class DynamicResource : DynamicObject
    {
        /// <summary>
        /// Overwritten on every read of Instance rather than cached.
        /// </summary>
        static DynamicResource _Instance;
        /// <summary>
        /// Stays null until ChangeResource runs; until then lookups use the thread's current UI
        /// culture.
        /// </summary>
        static CultureInfo _currentCultureInfo;

        public static dynamic Instance
        {
            get
            {
                // At design time a new empty instance is built on each call; at runtime the one
                // registered under "DRes" is returned, or null if that resource is missing or of
                // another type.
                if (DesignHelper.GetIsInDesignTime())
                {
                    _Instance = new DynamicResource();
                }
                else
                {
                    _Instance = Application.Current.Resources["DRes"] as DynamicResource;
                }
    
                return _Instance;
            }
        }

        string GetServiceRegionPrefix()
        {
            string serviceRegionPrefix = string.Empty;

            return serviceRegionPrefix;
        }

        public string this[string identity]
        {
            get
            {
                if (string.IsNullOrEmpty(identity))
                    return string.Empty;

                string identityWithoutPrefix = GetResourceString(identity);

                if (string.IsNullOrEmpty(identityWithoutPrefix) == false)
                {
                    return identityWithoutPrefix;
                }

                // A missing key falls back to the key text itself, so the UI shows the identity
                // rather than a blank.
                Logger.Instance.Debug("this[string identity], not found identity : " + identity);
                return identity;
            }
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            string identity = binder.Name;
            result = string.Empty;
           
            string resource = GetResourceString(identity);
            if (string.IsNullOrEmpty(resource))
            {
                Logger.Instance.Debug("TryGetMember, not found binder.Name : " + binder.Name);
                // Returning false tells the dynamic binder the member was not found instead of
                // yielding an empty string.
                return false;
            }

            result = resource;
            return true;
        }

        /// <summary>
        /// Service별 resource string 을 가져오는 method
        /// </summary>
        string GetResourceString(string identity)
        {
            string resource = string.Empty;
          
            string prefix = GetServiceRegionPrefix();

            // Calls the params overload with the prefixed key first and the bare identity second;
            // with an empty prefix both keys are the same.
            resource = GetResourceString(string.Format("{0}{1}", prefix, identity), identity);
       
            return resource;
        }

        public void ChangeResource(string culture)
        {
            // Throws if the culture name is unknown, before any state changes. Only the calling
            // thread's cultures are set.
            _currentCultureInfo = new CultureInfo(culture);
            Thread.CurrentThread.CurrentCulture = _currentCultureInfo;
            Thread.CurrentThread.CurrentUICulture = _currentCultureInfo;

            foreach (var window in Application.Current.Windows.OfType<Window>())
            {
                window.Language = XmlLanguage.GetLanguage(culture);
            }
            // Only these three exact names select the CJK font; "zh-CN" or "ko-KR" get the default
            // font.
            if (culture == "ko" || culture == "ja" || culture == "zh-TW")
                Application.Current.Resources["FontFamily_Base"] = new FontFamily(new Uri("pack://application:,,,/Localization;component/Resources/Common/Fonts/"), "./#Noto Sans CJK TC");
            else
                Application.Current.Resources["FontFamily_Base"] = new FontFamily(new Uri("pack://application:,,,/Localization;component/Resources/Common/Fonts/"), "./#Noto Sans");

            // Sent last so receivers see the culture, window languages and font already updated.
            Messenger.Default.Send<CultureInfo>(_currentCultureInfo);
        }

        string GetResourceString(params string[] keys)
        {
            foreach (string key in keys)
            {
                string value = (string)Resources.ResourceManager.GetString(key, _currentCultureInfo);
                if (!string.IsNullOrEmpty(value))
                {
                    return value;
                }
            }
            return string.Empty;
        }

    }
}
