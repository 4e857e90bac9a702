/*
 * Re-fetches a material's shader with Shader.Find using its current name and assigns it back;
 * returns false for a null material or when no shader by that name is found.
 */
using UnityEngine;

namespace LanleVan.Framework.Graphics
{

    public static class Shaders
    {
        public static bool ForceRefresh(Material mat) 
        {
            if(mat == null)
                return false;

            string name = mat.shader.name;

            Shader shader = Shader.Find(name);

            if(shader != null)
            {
                mat.shader = shader;

                return true;
            }

            return false;
        }
    }

}
