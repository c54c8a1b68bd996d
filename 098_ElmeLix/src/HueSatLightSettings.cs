/*
 * Snapshots a HueSatLight's lightness and saturation and writes them back on restore; hue is
 * neither saved nor restored.
 */
using DevExpress.SolriNex.UserControls;

namespace ElmeLix
{
    public class HueSatLightSettings
    {
        double _Lightness;
        double _Saturation;
        public HueSatLightSettings(HueSatLight light)
        {
            _Lightness = light.Lightness;
            _Saturation = light.Saturation;
        }
        public void RestoreHueSatLighSettings(HueSatLight light)
        {
            light.Lightness = _Lightness;
            light.Saturation = _Saturation;
        }
    }
}
