/*
 * Dims a set of UI graphics to show whether their group can be used, changing only their alpha.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Torsatra.WorkingRegion
{
    public class GroupInteractivController : MonoBehaviour
    {
        [SerializeField]
        private MaskableGraphic[] uiGraphicElements;
        [SerializeField]
        [Range(0f,1f)]
        private float alphaValue = 0.5f;
        /// <summary>
        /// Write-only: true sets alpha to 1 and false sets it to alphaValue (0.5 by default),
        /// keeping each color's RGB. Only Image and Text elements change, and a null array is
        /// skipped.
        /// </summary>
        public bool IsInteractable
        {
            set
            {
                float resultAlphaValue = (value)? 1.0f : alphaValue;
                if(uiGraphicElements != null)
                {
                    foreach (MaskableGraphic uiGraphicElement in uiGraphicElements)
                    {
                        if(uiGraphicElement is Image || uiGraphicElement is Text)
                        {
                            Color tempColor = uiGraphicElement.color;
                            tempColor.a = resultAlphaValue;
                            uiGraphicElement.color = tempColor;
                        }
                    }
                }
            }
        }
    }
}
