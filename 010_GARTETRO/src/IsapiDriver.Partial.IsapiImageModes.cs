/*
 * Turns image-mode data received from the device into parameter path/value pairs.
 * ReceivedIsapiImageModes walks the collection and hands each mode to ReceivedIsapiImageMode,
 * keyed by the mode's own type. That method fills each path template with the type and passes the
 * pairs, along with results and includeDefinitions, to ReceivedParamValues. ReadAllIsapiImageModes
 * starts a read for this driver.
 */
using System.Collections.Generic;
using Obnenex;
using IsapiImage = Isapi.Image;

namespace GARTETRO
{
	public partial class IsapiDriver : Driver
	{
        #region Read

        private void ReceivedIsapiImageModes(
            Isapi.Image.ImageModes isapiImageModes,
            List<Variable> results = null,
            bool includeDefinitions = false
        )
        {
            // A null collection is ignored, so nothing reaches ReceivedParamValues.
            if (isapiImageModes == null)
            {
                return;
            }
            foreach (Isapi.Image.ImageMode isapiImageMode in isapiImageModes)
            {
                // The mode's own type fills the path templates, so two modes with the same type
                // produce the same paths.
                ReceivedIsapiImageMode(isapiImageMode.type, isapiImageMode, results, includeDefinitions);
            }
        }
        private void ReceivedIsapiImageMode(
            string type,
            Isapi.Image.ImageMode isapiImageMode,
            List<Variable> results = null,
            bool includeDefinitions = false
        )
        {
            if (isapiImageMode == null)
            {
                return;
            }
            List<KeyValuePair<string, string>> paths = new List<KeyValuePair<string, string>>();
            // The type entry is added whatever the has-flags say. Its path is formatted with the
            // type argument, and its value comes from the mode object's type field.
            paths.Add(new KeyValuePair<string, string>(string.Format(ParamPath_ImageModesXType, type), isapiImageMode.type));
            // Each level is added only when its has-flag is set, so a level the device left out
            // adds no pair. For example, a mode with only hasContrastLevel set yields two pairs:
            // type and contrast.
            if (isapiImageMode.hasBrightnessLevel)
            {
                paths.Add(new KeyValuePair<string, string>(string.Format(ParamPath_ImageModesXBrightnessLevel, type), isapiImageMode.brightnessLevel.ToString()));
            }
            if (isapiImageMode.hasContrastLevel)
            {
                paths.Add(new KeyValuePair<string, string>(string.Format(ParamPath_ImageModesXContrastLevel, type), isapiImageMode.contrastLevel.ToString()));
            }
            if (isapiImageMode.hasSaturationLevel)
            {
                paths.Add(new KeyValuePair<string, string>(string.Format(ParamPath_ImageModesXSaturationLevel, type), isapiImageMode.saturationLevel.ToString()));
            }
            if (isapiImageMode.hasSharpnessLevel)
            {
                paths.Add(new KeyValuePair<string, string>(string.Format(ParamPath_ImageModesXSharpnessLevel, type), isapiImageMode.sharpnessLevel.ToString()));
            }
            if (isapiImageMode.hasHueLevel)
            {
                paths.Add(new KeyValuePair<string, string>(string.Format(ParamPath_ImageModesXHueLevel, type), isapiImageMode.hueLevel.ToString()));
            }
            if (isapiImageMode.hasDeNoiseLevel)
            {
                paths.Add(new KeyValuePair<string, string>(string.Format(ParamPath_ImageModesXDeNoiseLevel, type), isapiImageMode.deNoiseLevel.ToString()));
            }
            if (paths.Count > 0)
            {
                ReceivedParamValues(paths, results, includeDefinitions);
            }
        }

        #endregion // Read

        #region Read All

        /// <summary>
        /// Goes through the overload that takes a driver, passing this instance.
        /// </summary>
        private void ReadAllIsapiImageModes()
        {
            ReadIsapiImageModes(this);
        }

        #endregion // Read All
    }
}
