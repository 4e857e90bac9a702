/*
 * Coroutines that fade the alpha of a color property on one material, or on several at once,
 * stepping every fWaitTime seconds across fTotalTime. Only alpha changes; each material keeps the
 * RGB read when the fade began.
 */
using System.Collections;
using UnityEngine;
using LanleVan.Framework.Extensions;

namespace LanleVan.Framework.Effects
{
    public class EffectCouroutines
    {
        //FADE
        public IEnumerator Fade(Material material, float fTotalTime, float fWaitTime, float fSrc, float fDst, string strPropertyName = "_Color")
        {
            Color color = material.GetColor(strPropertyName);
            // Alpha steps from fSrc toward fDst; the last step is below 1 of the lerp, so fDst
            // itself is set once the loop ends.
            for (float duration = 0; duration < fTotalTime; duration += fWaitTime)
            {
                // Example: fTotalTime 1, fWaitTime 0.25, fSrc 0 and fDst 1 set alpha to 0, 0.25,
                // 0.5 and 0.75, with a 0.25 s wait after each.
                float alpha = Mathf.Lerp(fSrc, fDst, duration / fTotalTime);
                color = new Color(color.r, color.g, color.b, alpha);
                
                material.SetColor(strPropertyName, color);
                yield return new WaitForSeconds(fWaitTime);
            }
            material.SetColor(strPropertyName, new Color(color.r, color.g, color.b, fDst));
        }
        public IEnumerator Fade(Material[] materialObjects, float fTotalTime, float fWaitTime, float fSrc, float fDst, string strPropertyName = "_Color")
        {
            // Each material's starting color is cached so it keeps its own RGB while all of them
            // share one alpha per step.
            Color[] colors = new Color[materialObjects.Length];
            for (int i = 0; i < materialObjects.Length; ++i)
            {
                colors[i] = materialObjects[i].GetColor(strPropertyName);
            }
            for (float duration = 0; duration < fTotalTime; duration += fWaitTime)
            {
                for (int i = 0; i < materialObjects.Length; ++i)
                {
                    float alpha = Mathf.Lerp(fSrc, fDst, duration / fTotalTime);
                    colors[i] = new Color(colors[i].r, colors[i].g, colors[i].b, alpha);
                    materialObjects[i].SetColor(strPropertyName, colors[i]);
                }
                // There is one wait per step for the whole set, not one per material.
                yield return new WaitForSeconds(fWaitTime);
            }
            for (int i = 0; i < materialObjects.Length; ++i)
            {
                materialObjects[i].SetColor(strPropertyName, new Color(colors[i].r, colors[i].g, colors[i].b, fDst));
            }
        }
    }
}
