using UnityEngine;

namespace LanleVan.Framework.Graphics
{
	public static class DebugGraphics
	{
		private static Material _lineMaterial;
		
		/// <summary>
		/// Matrix and Color persist between calls, so set them before each DrawFrustrum.
		/// </summary>
		static DebugGraphics ()
		{
			Matrix = Matrix4x4.identity;
			Color = Color.white;

			_lineMaterial = CreateLineMaterial ();
		}

		public static Matrix4x4 Matrix { get; set; }

		public static Color Color { get; set; }

		/// <summary>
		/// Uses GL immediate drawing, so call it from a rendering callback such as OnPostRender.
		/// Widths and heights are half-extents. Example: fov 60, near 1, aspect 2 gives a
		/// half-height of tan 30° ≈ 0.577 and a half-width of 1.155.
		/// </summary>
		public static void DrawFrustrum (float fovDegrees, float farPlane, float nearPlane, float aspectRatio)
		{
			// tan(latitude angle / 2) = (height/2)/(far plane distance)
			float tanFovOver2 = Mathf.Tan (Mathf.Deg2Rad * (fovDegrees / 2));

			// nearPlaneHeight = nearPlane * tan(latitude angle)
			float nearPlaneHeight = tanFovOver2 * nearPlane;

			// nearPlaneWidth = nearPlaneHeight * aspect (ratio, width/height)
			float nearPlaneWidth = (nearPlaneHeight * aspectRatio);

			// farPlaneHeight = farPlane * tan(latitude angle)
			float farPlaneHeight = tanFovOver2 * farPlane;

			// farPlaneWidth = farPlaneHeight * aspect (ratio, width/height)
			float farPlaneWidth = (farPlaneHeight * aspectRatio);

			// with +Z forward, the frustrum points are :
			// bottomleft is (-width, -height, +z)
			// topleft is (-width, height, +z)
			// topright is (width, +height, +z)
			// bottomright is (width, -height, +z)
			
			Vector3[] farPoints;
			// Corners run top-left, top-right, bottom-right, bottom-left; both arrays must share
			// this order so the connecting loop joins matching corners.
			farPoints = new Vector3[] {
				new Vector3 (-farPlaneWidth, farPlaneHeight, farPlane),
				new Vector3 (farPlaneWidth, farPlaneHeight, farPlane),
				new Vector3 (farPlaneWidth, -farPlaneHeight, farPlane),
				new Vector3 (-farPlaneWidth, -farPlaneHeight, farPlane)
			};
			
			Vector3[] nearPoints;
			nearPoints = new Vector3[] {
				new Vector3 (-nearPlaneWidth, nearPlaneHeight, nearPlane),
				new Vector3 (nearPlaneWidth, nearPlaneHeight, nearPlane),
				new Vector3 (nearPlaneWidth, -nearPlaneHeight, nearPlane),
				new Vector3 (-nearPlaneWidth, -nearPlaneHeight, nearPlane)
			};

			// Apply postion matrix so we use object coordinates and not world coordinates
			_lineMaterial.SetPass (0);
			// Push before multiplying so PopMatrix below restores the caller's matrix.
			GL.PushMatrix ();				
			GL.MultMatrix (Matrix);
		
			// Start drawing in GL
			GL.Begin (GL.LINES);
			GL.Color (Color);

			// Draw the rect for near points
			DrawRectangle (nearPoints [0], nearPoints [1], nearPoints [2], nearPoints [3]);

			// Draw the rect for the far points
			DrawRectangle (farPoints [0], farPoints [1], farPoints [2], farPoints [3]);
			
			// Draw rect between near and far for each side
			for (int i = 0; i < 4; i++) {
				// In GL.LINES mode each vertex pair is one segment.
				GL.Vertex (nearPoints [i]);
				GL.Vertex (farPoints [i]);
			}
						
			// Stop Drawing
	       	GL.End ();
			GL.PopMatrix ();
		}

		private static Material CreateLineMaterial ()
		{
			// Alpha blended, with no depth write or culling, and vertex colors bound so GL.Color
			// applies.
			Material lineMaterial = new Material ("Shader \"Lines/Colored Blended\" {" +
					"SubShader { Pass { " +
					"    Blend SrcAlpha OneMinusSrcAlpha " +
					"    ZWrite Off Cull Off Fog { Mode Off } " +
					"    BindChannels {" +
					"      Bind \"vertex\", vertex Bind \"color\", color }" +
					"} } }");

			// Hidden and never saved, so the material outlives scene loads and is not written into
			// a scene.
			lineMaterial.hideFlags = HideFlags.HideAndDontSave;
			lineMaterial.shader.hideFlags = HideFlags.HideAndDontSave;

			return lineMaterial;
		}

		/// <summary>
		/// Four separate segments closing the loop v0, v1, v2, v3, v0; GL.LINES needs both
		/// endpoints of each.
		/// </summary>
		private static void DrawRectangle (Vector3 v0, Vector3 v1, Vector3 v2, Vector3 v3)
		{
			GL.Vertex (v0);
			GL.Vertex (v1);

			GL.Vertex (v1);
			GL.Vertex (v2);

			GL.Vertex (v2);
			GL.Vertex (v3);

			GL.Vertex (v3);
			GL.Vertex (v0);
		}
	}
}
