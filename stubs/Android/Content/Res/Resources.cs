// Stand-in for android.content.res.Resources and Configuration of Mono.Android: the system dimensions MainActivity
// looks up (status and navigation bar heights), in pixels for the configuration's density.
using System.Collections.Generic;

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object
    {
        public const int DensityDpiUndefined = 0;
        /// <summary>Android's baseline density, 160 dpi (one pixel per dp).</summary>
        public const int DensityDpiMedium = 160;

        public float FontScale;
        public int DensityDpi;

        public Configuration()
        {
        }

        public Configuration(Configuration o)
        {
            FontScale = o.FontScale;
            DensityDpi = o.DensityDpi;
        }

        /// <summary>Android's defaults: font scale 1, density undefined (the device's own is then used).</summary>
        public void SetToDefaults()
        {
            FontScale = 1f;
            DensityDpi = DensityDpiUndefined;
        }

        /// <summary>The stand-in device: a landscape tablet at baseline density and normal font size.</summary>
        internal static Configuration DeviceConfiguration() => new Configuration { FontScale = 1f, DensityDpi = DensityDpiMedium };
    }

    public class Resources : Java.Lang.Object
    {
        /// <summary>Android's system dimension resources ("android" package), in dp, with their ids.</summary>
        static readonly Dictionary<string, (int Id, float Dp)> systemDimens = new Dictionary<string, (int, float)>
        {
            ["status_bar_height"] = (0x01050000 + 1, 24f),
            ["navigation_bar_height"] = (0x01050000 + 2, 48f),
        };

        readonly Configuration configuration;

        public Resources(Configuration configuration)
        {
            this.configuration = new Configuration(configuration);
        }

        public Configuration Configuration => configuration;

        /// <summary>Pixels per dp.</summary>
        float Density => (configuration.DensityDpi == Configuration.DensityDpiUndefined
            ? Configuration.DeviceConfiguration().DensityDpi : configuration.DensityDpi) / (float)Configuration.DensityDpiMedium;

        /// <summary>The id of a resource, or 0 when there is none.</summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            if (defType == "dimen" && defPackage == "android" && systemDimens.TryGetValue(name, out var dimen))
                return dimen.Id;
            return 0;
        }

        /// <summary>A dimension in whole pixels, at least 1 when not zero, as Android rounds it.</summary>
        public int GetDimensionPixelSize(int id)
        {
            foreach (var dimen in systemDimens.Values)
            {
                if (dimen.Id == id)
                {
                    var px = (int)(dimen.Dp * Density + 0.5f);
                    return px == 0 && dimen.Dp > 0 ? 1 : px;
                }
            }
            throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
        }

        public class NotFoundException : System.Exception
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }
    }
}
