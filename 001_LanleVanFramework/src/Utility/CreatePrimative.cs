/*
 * Builds a cone or truncated cone mesh along the Z axis as a new GameObject with a mesh filter, a
 * renderer using the default cube material and, optionally, a mesh collider. Vertices come in
 * rings of numVertices points, one at z 0 with radiusTop and one at z length with radiusBottom,
 * and both rings are copied when outside and inside faces are both wanted. The triangle layout
 * depends on which radius, if either, is zero, and inside faces reverse the winding of outside
 * ones.
 */
namespace LanleVan.Framework.Utility
{
    using UnityEngine;

    // As of this implementation the UV's are incorrect.
    public static class CreatePrimative
    {
        public static GameObject CreateCone()
        {
            // The opening angle here is 2 * atan(0.5), so the radii passed are replaced: the
            // result is a point at z 0 and a base of radius tan(atan(0.5)) = 0.5 at z 1, with 12
            // segments, both face sides and a collider.
            return CreateCone(12, 0, 1, 1, Mathf.Atan(0.5f) * Mathf.Rad2Deg * 2f, true, true, true);
        }

        public static GameObject CreateCone( int numVertices, float radiusTop, float radiusBottom, float length, float openingAngle, bool outside, bool inside, bool addCollider ) {
            GameObject result = new GameObject("Cone");

            // An opening angle strictly between 0 and 180 degrees overrides both radii: the top
            // becomes a point and the bottom radius comes from the half angle, so length 2 at 90
            // degrees gives 2 * tan(45) = 2.
            if (openingAngle > 0 && openingAngle < 180)
            {
                radiusTop = 0;
                radiusBottom = length * Mathf.Tan(openingAngle * Mathf.Deg2Rad / 2);
            }

            string name = result.name;  //new Mesh isn't the right name straight away.
            Mesh cone = new Mesh();
            cone.name = name;

            // numbersides is 1 for one face side and 2 for both; invertFaces is the index offset
            // of the copied rings, 2 * numVertices, and is set only when both sides exist.
            int numbersides = (outside ? 1 : 0) + (inside ? 1 : 0);
            int invertFaces = (outside && inside ? 2 * numVertices : 0);

            // Layout for 12 points and both sides: 0-11 top ring, 12-23 bottom ring, 24-35 and
            // 36-47 their copies, 48 entries in all.
            Vector3[] vertices = new Vector3[2 * numbersides * numVertices];
            Vector3[] normals = new Vector3[2 * numbersides * numVertices];
            Vector2[] UV = new Vector2[2 * numbersides * numVertices];
            int[] triangles;

            //The normal direction for the cone is the direction a point at the center of the cone's base at (0,0,0) would be to 
            //project a circle.  Therefor, we only need to think in 2D and conside the angle the normal would be sticking out of a 
            //cross section, in the XZ plane.  Note: the cone bulges outwards as radiusTop gets larger.
            float angleFromFaceTangent = Mathf.Atan((radiusBottom - radiusTop) / length);
            // The side's slant splits each normal into a radial part scaled by cos and a z part of
            // -sin; for the default cone atan(0.5 / 1) gives about 0.894 and 0.447.
            float normalsY = Mathf.Sin(angleFromFaceTangent);
            float normalsModifier = Mathf.Cos(angleFromFaceTangent);

            for (int i = 0; i < numVertices; i++)
            {
                float angle = Mathf.PI * 2 * i / numVertices;
                float cosA = Mathf.Cos(angle);
                float sinA = Mathf.Sin(angle);

                // The half-step angle points midway between points i and i+1, which is the
                // direction of the triangle that uses a collapsed apex vertex i.
                angle = Mathf.PI * 2 * (i + 0.5f) / numVertices;
                float cosA_2 = Mathf.Cos(angle);
                float sinA_2 = Mathf.Sin(angle);

                //Vertices (that connect the sides and faces)
                vertices[i] = new Vector3(radiusTop * cosA, radiusTop * sinA, 0);
                vertices[i + numVertices] = new Vector3(radiusBottom * cosA, radiusBottom * sinA, length);

                // A zero-radius ring collapses to one point, so each of its copies takes the
                // half-step normal of its own triangle; a real ring uses the vertex's own angle.
                if (radiusTop == 0)
                    normals[i] = new Vector3(cosA_2 * normalsModifier, sinA_2 * normalsModifier, -normalsY);
                else
                    normals[i] = new Vector3(cosA * normalsModifier, sinA * normalsModifier, -normalsY);

                if (radiusBottom == 0)
                    normals[i + numVertices] = new Vector3(cosA_2 * normalsModifier, sinA_2 * normalsModifier, -normalsY);
                else
                    normals[i + numVertices] = new Vector3(cosA * normalsModifier, sinA * normalsModifier, -normalsY);

                //UV layout
                UV[i] = new Vector2(1.0f * i / numVertices, 1);
                UV[i + numVertices] = new Vector2(1.0f * i / numVertices, 0);

                // Inside faces need their own vertices because a vertex carries only one normal;
                // the copies share position and UV.
                if (outside && inside)
                {
                    //Only need if we are going to have more than one side.
                    vertices[i + 2 * numVertices] = vertices[i];
                    vertices[i + numVertices * 3] = vertices[i + numVertices];

                    //Same direction as before.
                    UV[i + 2 * numVertices] = UV[i];
                    UV[i + numVertices * 3] = UV[i + numVertices];
                }

                // With only the inside, invertFaces is 0 and the normals just computed are flipped
                // in place; with both sides, the flipped normals fill the copied block.
                if (inside)
                {
                    //no new verts, so it's easy to calculate.
                    normals[i + invertFaces] = -normals[i];
                    normals[i + numVertices + invertFaces] = -normals[i + numVertices];
                }
            }

            cone.vertices = vertices;
            cone.normals = normals;
            cone.uv = UV;

            //bottom
            int index = 0;

            // Each segment needs one triangle when a radius is zero and two otherwise, so 12
            // points with both sides give 72 indices for a cone and 144 for a truncated one.
            if (radiusTop == 0)
            {
                //Top is a point, so we only have the main triangle facing -> can reorder
                triangles = new int[numVertices * 3 * numbersides];
                if (outside)
                {
                    for (int i = 0; i < numVertices; i++)
                    {
                        //Facing down / bottom
                        triangles[index++] = i + numVertices;
                        triangles[index++] = i;

                        // The last segment wraps to the first bottom-ring index instead of running
                        // past the ring.
                        if (i == numVertices - 1)
                            triangles[index++] = numVertices;
                        else
                            triangles[index++] = i + 1 + numVertices;
                    }
                }

                if (inside)
                {
                    // Inside loops run over the copied block starting at invertFaces and list each
                    // triangle's points in the reverse order of the outside loop, so the faces
                    // point inward.
                    for (int i = invertFaces; i < numVertices + invertFaces; i++)
                    {
                        //Facing up / top
                        triangles[index++] = i;
                        triangles[index++] = i + numVertices;

                        // Wrap back to the start of this block's bottom ring, numVertices +
                        // invertFaces.
                        if (i == numVertices - 1 + invertFaces)
                            triangles[index++] = numVertices + invertFaces;
                        else
                            triangles[index++] = i + 1 + numVertices;
                    }
                }
            }
            else if (radiusBottom == 0)
            {
                triangles = new int[numVertices * 3 * numbersides];

                if (outside)
                {
                    for (int i = 0; i < numVertices; i++)
                    {
                        //facing up / top
                        triangles[index++] = i;
                        if (i == numVertices - 1)
                            triangles[index++] = 0;
                        else
                            triangles[index++] = i + 1;
                        triangles[index++] = i + numVertices;
                    }
                }

                if (inside)
                {
                    for (int i = invertFaces; i < numVertices + invertFaces; i++)
                    {
                        //facing down / bottom
                        if (i == numVertices - 1 + invertFaces)
                            triangles[index++] = invertFaces;
                        else
                            triangles[index++] = i + 1;
                        triangles[index++] = i;
                        triangles[index++] = i + numVertices;
                    }
                }
            }
            else
            {
                // Truncated case: each segment is a quad of two triangles joining points i and
                // inext on both rings.
                triangles = new int[numVertices * 6 * numbersides];

                if (outside)
                {
                    for (int i = 0; i < numVertices; i++)
                    {
                        int inext = i + 1;
                        if (inext == numVertices)
                            inext = 0;

                        //facing down / bottom (first triangle)
                        triangles[index++] = i;
                        triangles[index++] = inext;
                        triangles[index++] = i + numVertices;

                        //now the other side.
                        triangles[index++] = inext + numVertices;
                        triangles[index++] = i + numVertices;
                        triangles[index++] = inext;
                    }
                }

                if (inside)
                {
                    for (int i = invertFaces; i < numVertices + invertFaces; i++)
                    {
                        int inext = i + 1;
                        // inext wraps to invertFaces, the first point of the copied top ring,
                        // rather than to 0.
                        if (inext == numVertices + invertFaces)
                            inext = invertFaces;

                        //facing down / bottom (first triangle)
                        triangles[index++] = inext;
                        triangles[index++] = i;
                        triangles[index++] = i + numVertices;

                        //now the other side.
                        triangles[index++] = i + numVertices;
                        triangles[index++] = inext + numVertices;
                        triangles[index++] = inext;
                    }
                }
            }

            cone.triangles = triangles;

            MeshFilter filt = result.AddComponent<MeshFilter>();
            filt.sharedMesh = cone;

            result.AddComponent<MeshRenderer>();

            // A hidden temporary cube supplies the default material; it is destroyed immediately
            // after its shared material is read.
            GameObject tempGO = GameObject.CreatePrimitive(PrimitiveType.Cube);
            tempGO.SetActive(false);

            Material mat = tempGO.renderer.sharedMaterial;
            Object.DestroyImmediate(tempGO);

            result.renderer.sharedMaterial = mat;

            //now that all the parts are set, handle the colliders.
            if (addCollider)
            {
                MeshCollider mc = result.AddComponent<MeshCollider>();
                mc.sharedMesh = filt.sharedMesh;
            }
            return result;
        }
    }
}
