/*
 * Merges mesh instances into Unity meshes by copying each instance's vertex data into shared
 * arrays at a running vertex offset and shifting its triangle indices by that same offset. Combine
 * builds a single mesh from all instances in one attribute pass after another. CombineWithLighting
 * instead splits the instances into spatial groups under a vertex cap, building one mesh per group
 * and remapping each instance's lightmap UVs. Positions go through the instance matrix, normals
 * through its inverse transpose, and tangents through the matrix with their w kept.
 */
using LanleVan.Framework.Extensions;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class MeshCombineUtility
{

	/// <summary>
	/// Vertex budget for CombineWithLighting: a single mesh above it is skipped, and a group stops
	/// growing once the next neighbour would push its total past it.
	/// </summary>
	private static readonly int MAX_VERTEX_COUNT = 12000;

	private static bool first = false;

	/// <summary>
	/// Sizes every output array from summed counts, then fills each attribute in its own pass over
	/// combines in the same order, so instance k's data starts at the sum of the vertex counts
	/// before it. Instances with no mesh are skipped in every pass, which keeps those offsets in
	/// step. The result gets triangles only if generateStrips ends up false.
	/// </summary>
	static public Mesh Combine(MeshInstance[] combines, bool generateStrips, bool removeOldMesh)
	{
		int vertexCount = 0;
		int triangleCount = 0;
		int stripCount = 0;

		foreach (var c in combines)
		{
			if (c.mesh)
			{
				vertexCount += c.mesh.vertexCount;
				if (generateStrips)
				{
					if (c.mesh.GetTopology(c.subMeshIndex) == MeshTopology.Triangles)
					{
						Debug.Log("MeshCombineUitlity: Object " + c.gameObjectName + " checking length.");

						var indexCount = 0;
						if (indexCount != 0)
						{
							if (stripCount != 0)
							{
								if ((stripCount & 1) == 1)
								{
									stripCount += 3;
								}
								else
								{
									stripCount += 2;
								}
							}
							stripCount += indexCount;
						}
						else
						{
							Debug.LogWarning("MeshCombineUitlity: Object " + c.gameObjectName + "has a zero strip count!");
							generateStrips = false;
						}
					}
					else
					{
						Debug.LogWarning("MeshCombineUitlity: Object " + c.gameObjectName + "is not made of triangles! Actual type: " + c.mesh.GetTopology(c.subMeshIndex).ToString());
						// A single non-triangle submesh turns strips off for the whole call, which
						// makes the triangle count pass below run.
						generateStrips = false;
					}
				}
			}
		}

		// Only the chosen submesh's indices are counted, while the vertex arrays hold every vertex
		// of each mesh.
		if (!generateStrips)
		{
			foreach (var c in combines)
			{
				if (c.mesh)
				{
					triangleCount += c.mesh.GetTriangles(c.subMeshIndex).Length;
				}
			}
		}

		var vertices = new Vector3[vertexCount];
		var normals = new Vector3[vertexCount];
		var tangents = new Vector4[vertexCount];
		var uvs = new Vector2[vertexCount];
		var uv1s = new Vector2[vertexCount];
		var uv2s = new Vector2[vertexCount]; //lightmap UV
		var colors = new Color[vertexCount];
		var triangles = new int[triangleCount];
		var strips = new int[stripCount]; 

		int offset;

		offset = 0;
		foreach (var c in combines)
		{
			if (c.mesh)
			{
				Copy(c.mesh.vertexCount, c.mesh.vertices, vertices, offset, c.transform);
				offset += c.mesh.vertexCount;
			}
		}

		offset = 0;
		foreach (var c in combines)
		{
			if (c.mesh)
			{
				var transformMatrix = c.transform;
				// The inverse transpose keeps normals perpendicular to their surfaces under
				// non-uniform scale; CopyNormal renormalizes the result.
				var worldInverseTranspose = transformMatrix.inverse.transpose;
				CopyNormal(c.mesh.vertexCount, c.mesh.normals, normals, offset, worldInverseTranspose);
				offset += c.mesh.vertexCount;
			}
		}

		offset = 0;
		foreach (var c in combines)
		{
			if (c.mesh)
			{
				var transformMatrix = c.transform;
				// Tangents lie along the surface, so they go through the model matrix itself.
				CopyTangents(c.mesh.vertexCount, c.mesh.tangents, tangents, offset, transformMatrix);
				offset += c.mesh.vertexCount;
			}
		}

		offset = 0;
		foreach (var c in combines)
		{
			if (c.mesh)
			{
				Copy(c.mesh.vertexCount, c.mesh.uv, uvs, offset);
				offset += c.mesh.vertexCount;
			}
		}

		offset = 0;
		foreach (var c in combines)
		{
			if (c.mesh)
			{
				Copy(c.mesh.vertexCount, c.mesh.uv1, uv1s, offset);
				offset += c.mesh.vertexCount;
			}
		}

		offset = 0;
		foreach (var c in combines)
		{
			if (c.mesh)
			{
				Copy(c.mesh.vertexCount, c.mesh.uv2, uv2s, offset);
				offset += c.mesh.vertexCount;
			}
		}

		offset = 0;
		foreach (var c in combines)
		{
			if (c.mesh)
			{
				CopyColors(c.mesh.vertexCount, c.mesh.colors, colors, offset);
				offset += c.mesh.vertexCount;
			}
		}

		// Index pass: each instance's indices are raised by offset, the number of vertices already
		// written. Example: if the first mesh has 4 vertices, index 0 of the second mesh becomes
		// 4.
		int triangleDest = 0;
		int stripDest = 0;
		offset = 0;

		foreach (var combine in combines)
		{
			var mesh = combine.mesh;
			if (mesh)
			{
				if (generateStrips)
				{
					if (combine.mesh.GetTopology(combine.subMeshIndex) == MeshTopology.Triangles)
					{
						try
						{

							Debug.Log("MeshCombineUitlity: Object " + combine.gameObjectName + " starting to combine!");

							int[] strip = new int[0];

							if (stripDest != 0)
							{
								if ((stripDest & 1) == 1)
								{
									strips[stripDest] = strips[stripDest - 1];
									strips[stripDest + 1] = strip[0] + offset;
									strips[stripDest + 2] = strip[0] + offset;
									stripDest = stripDest + 3;
								}
								else
								{
									strips[stripDest] = strips[stripDest - 1];
									strips[stripDest + 1] = strip[0] + offset;
									stripDest = stripDest + 2;
								}
							}
							for (int i = 0; i < strip.Length; i++)
							{
								strips[i + stripDest] = strip[i] + offset;
							}

							stripDest = stripDest + strip.Length;
						}
						catch
						{
							Debug.LogWarning("MeshCombineUitlity: Object " + combine.gameObjectName + " failed to combine!");
						}
					}
					else
					{
						Debug.LogWarning("MeshCombineUitlity: Object " + combine.gameObjectName + "is not made of triangles! Actual type: " + combine.mesh.GetTopology(combine.subMeshIndex).ToString());
						generateStrips = false;
					}
				}
				else
				{
					var inds = mesh.GetTriangles(combine.subMeshIndex);
					for (int i = 0; i < inds.Length; i++)
					{
						triangles[i + triangleDest] = inds[i] + offset;
					}

					triangleDest = triangleDest + inds.Length;
				}

				// offset advances by the full vertex count even though only one submesh's indices
				// are copied, matching the vertex passes, which copied every vertex.
				offset += mesh.vertexCount;
			}
		}

		// With removeOldMesh the source meshes are emptied once every instance is copied, so a
		// mesh shared by two instances is copied whole for both.
		if (removeOldMesh)
		{
			foreach (var combine in combines)
			{
				if (combine.mesh)
					combine.mesh.Clear();
			}
		}

		var result = new Mesh();
		result.name = "Combined Mesh";
		result.vertices = vertices;
		result.normals = normals;
		result.colors = colors;
		result.uv = uvs;
		result.uv1 = uv1s;
		result.uv2 = uv2s;
		result.tangents = tangents;

		if (!generateStrips)
		{
			result.triangles = triangles;
		}

		return result;
	}

	/// <summary>
	/// Extracts one submesh as a standalone mesh holding only the vertices its indices reference.
	/// The first pass gives each distinct old index a new one in order of first use, and the second
	/// rewrites the indices through that map. Example: indices 7,3,7 give vertices [v7, v3] and
	/// indices 0,1,0. Colors and uv1 are not carried over.
	/// </summary>
	static Mesh GetSimplifiedSubMesh(Mesh currentMesh, int subMeshIndex)
	{
		var newMesh = new Mesh();
		var newVertices = new List<Vector3>();
		var newNormals = new List<Vector3>();
		var newTangents = new List<Vector4>();
		var newUV = new List<Vector2>();
		var newUV2 = new List<Vector2>();
		var newTris = new List<int>();

		var triDict = new Dictionary<int, int>();
		var curTris = currentMesh.GetTriangles(subMeshIndex);
		for (int i = 0; i < curTris.Length; i++)
		{
			if (!triDict.ContainsKey(curTris[i]))
			{
				newVertices.Add(currentMesh.vertices[curTris[i]]);
				newNormals.Add(currentMesh.normals[curTris[i]]);
				newTangents.Add(currentMesh.tangents[curTris[i]]);
				newUV.Add(currentMesh.uv[curTris[i]]);
				newUV2.Add(currentMesh.uv2[curTris[i]]);
				triDict[curTris[i]] = newVertices.Count - 1;
			}
		}

		for (int i = 0; i < curTris.Length; i++)
		{
			newTris.Add(triDict[curTris[i]]);
		}

		newMesh.vertices = newVertices.ToArray();
		newMesh.uv = newUV.ToArray();
		newMesh.uv2 = newUV2.ToArray();
		newMesh.normals = newNormals.ToArray();
		newMesh.triangles = newTris.ToArray();
		newMesh.tangents = newTangents.ToArray();
		newMesh.RecalculateBounds();
		newMesh.Optimize();

		return newMesh;
	}

	/// <summary>
	/// vertCount and triCount come from CombineWithLighting: whole-mesh vertex counts and
	/// chosen-submesh index counts. A multi-submesh instance is reduced first, so fewer vertices
	/// than vertCount may be written; vertexOffset ends as the number actually written, hence the
	/// Slice calls, while the index total still matches triCount.
	/// </summary>
	static Mesh CombineSubSetWithLighting(List<MeshInstance> combines, int vertCount, int triCount)
	{
		Mesh newMesh = new Mesh();
		int vertexOffset = 0;
		int triOffset = 0;

		var vertices = new Vector3[vertCount];
		var normals = new Vector3[vertCount];
		var tangents = new Vector4[vertCount];
		var uvs = new Vector2[vertCount];
		var uv2s = new Vector2[vertCount]; //lightmap UV

		var triangles = new int[triCount];

		Mesh currentMesh = null;

		foreach (var combine in combines)
		{
			if (combine.mesh.subMeshCount > 1)
			{
				currentMesh = GetSimplifiedSubMesh(combine.mesh, combine.subMeshIndex);
			}
			else
			{
				currentMesh = combine.mesh;
			}
			Copy(currentMesh.vertexCount, currentMesh.vertices, vertices, vertexOffset, combine.transform);
			Copy(currentMesh.vertexCount, currentMesh.uv, uvs, vertexOffset);
			// As in Combine, normals go through the inverse transpose and tangents through the
			// instance matrix itself, and both are then renormalized.
			CopyNormal(currentMesh.vertexCount, currentMesh.normals, normals, vertexOffset, combine.transform.inverse.transpose);

			CopyTangent(currentMesh.vertexCount, currentMesh.tangents, tangents, vertexOffset, combine.transform);

			CopyUV2(currentMesh.vertexCount, currentMesh.uv2, uv2s, vertexOffset, combine.lightmapOffsets);

			// Submesh 0 fits both branches: a simplified mesh has one submesh, and the other
			// branch runs only when subMeshCount is at most 1.
			var currentTriangles = currentMesh.GetTriangles(0);
			CopyTris(currentTriangles.Length, currentTriangles, triangles, vertexOffset, triOffset);

			vertexOffset += currentMesh.vertexCount;
			triOffset += currentTriangles.Length;
		}

		newMesh.vertices = vertices.Slice(0, vertexOffset);
		newMesh.uv = uvs.Slice(0, vertexOffset);
		newMesh.uv2 = uv2s.Slice(0, vertexOffset);
		newMesh.normals = normals.Slice(0, vertexOffset);
		newMesh.triangles = triangles;
		newMesh.tangents = tangents.Slice(0, vertexOffset);

		newMesh.RecalculateBounds();
		newMesh.Optimize();

		if (newMesh == null)
		{
			Debug.LogWarning("Returning null newMesh");
		}

		return newMesh;
	}

	/// <summary>
	/// Picks the instance farthest from the world origin by squared length. Ties keep the earlier
	/// instance, and an empty list gives null.
	/// </summary>
	static MeshInstance GetExtremeInstance(List<MeshInstance> activeInstances)
	{
		if (activeInstances.Count <= 0)
		{
			return null;
		}
		MeshInstance farthestInstance = activeInstances[0];
		float farthestInstanceDistance = farthestInstance.position.sqrMagnitude;

		foreach (var instance in activeInstances)
		{
			if (instance.position.sqrMagnitude > farthestInstanceDistance)
			{
				farthestInstance = instance;
				farthestInstanceDistance = farthestInstance.position.sqrMagnitude;
			}
		}
		return farthestInstance;
	}

	/// <summary>
	/// Picks the instance nearest to position by squared distance; ties keep the earlier one, and
	/// an empty list gives null.
	/// </summary>
	static MeshInstance GetClosestInstance(List<MeshInstance> activeInstances, Vector3 position)
	{
		if (activeInstances.Count <= 0)
		{
			return null;
		}
		MeshInstance closestInstance = activeInstances[0];
		float closestInstanceDistance = (closestInstance.position - position).sqrMagnitude;

		foreach (var instance in activeInstances)
		{
			if ((instance.position - position).sqrMagnitude < closestInstanceDistance)
			{
				closestInstance = instance;
				closestInstanceDistance = (closestInstance.position - position).sqrMagnitude;
			}
		}
		return closestInstance;
	}

	/// <summary>
	/// Seeds each group with the remaining instance farthest from the origin, then adds the
	/// remaining instances nearest the seed until the next would pass MAX_VERTEX_COUNT. Example:
	/// seed 5000 vertices, neighbours 4000 and 4000; a third of 4000 would give 13000, so the group
	/// closes at 9000 and that neighbour stays for a later group. Each seed is removed whether used
	/// or not, so the outer loop ends.
	/// </summary>
	static public List<Mesh> CombineWithLighting(MeshInstance[] combines, bool removeOldMesh)
	{
		var combinedMeshes = new List<Mesh>();
		var activeInstances = new List<MeshInstance>();

		int vertexCount = 0;
		int triangleCount = 0;

		bool capReached = false;

		MeshInstance mi = null;

		var allInstances = new List<MeshInstance>(combines);

		while (allInstances.Count > 0)
		{
			activeInstances.Clear();
			vertexCount = 0;
			triangleCount = 0;
			mi = GetExtremeInstance(allInstances);

			allInstances.Remove(mi);

			// A seed with no mesh, too many vertices or an out-of-range submesh index is dropped
			// without forming a group.
			if (mi.mesh == null)
			{
				continue;
			}

			if (mi.mesh.vertexCount > MAX_VERTEX_COUNT)
			{
				Debug.LogWarning("Mesh " + mi.mesh.name + " on GameObject " + mi.gameObjectName + " has over " + MAX_VERTEX_COUNT + " verts. Skipping!");
				continue;
			}

			if (mi.subMeshIndex >= mi.mesh.subMeshCount || mi.subMeshIndex < 0)
			{
				PrintDebugInfo(combines, mi);
				continue;
			}

			activeInstances.Add(mi);
			vertexCount += mi.mesh.vertexCount;
			triangleCount += mi.mesh.GetTriangles(mi.subMeshIndex).Length;

			// combined is set on each instance that joins a group.
			mi.combined = true;
			capReached = false;

			// Distance is measured from the seed's position, not from the centre of the group so
			// far.
			while (allInstances.Count > 0 && !capReached)
			{
				var currentClosest = GetClosestInstance(allInstances, mi.position);
				if (currentClosest.mesh == null)
				{
					allInstances.Remove(currentClosest);
					continue;
				}
				// A neighbour that does not fit ends the group at once; later, smaller neighbours
				// are not tried against the remaining room.
				if (vertexCount + currentClosest.mesh.vertexCount > MAX_VERTEX_COUNT)
				{
					capReached = true;
				}
				else
				{
					allInstances.Remove(currentClosest);
					// The submesh check comes after removal, so an instance that fails it is
					// logged and dropped for good.
					if (currentClosest.subMeshIndex >= currentClosest.mesh.subMeshCount || currentClosest.subMeshIndex < 0)
					{
						PrintDebugInfo(combines, currentClosest);
						continue;
					}
					vertexCount += currentClosest.mesh.vertexCount;
					triangleCount += currentClosest.mesh.GetTriangles(currentClosest.subMeshIndex).Length;

					activeInstances.Add(currentClosest);
					currentClosest.combined = true;
				}
			}

			var newMesh = CombineSubSetWithLighting(activeInstances, vertexCount, triangleCount);
			if (newMesh == null)
			{
				Debug.LogWarning("Adding null new mesh!");
				newMesh = CombineSubSetWithLighting(activeInstances, vertexCount, triangleCount);
			}
			combinedMeshes.Add(newMesh);
		}


		return combinedMeshes;
	}

	/// <summary>
	/// Logs the failing instance's name, its submesh index and its mesh's submesh count, then the
	/// name of every instance in combines.
	/// </summary>
	static private void PrintDebugInfo(MeshInstance[] combines, MeshInstance currentInstance)
	{

		var sb = new StringBuilder();
		sb.Append("Breaking instance: ");
		sb.Append(currentInstance.gameObjectName);
		sb.Append(" meshIndex: ");
		sb.Append(currentInstance.subMeshIndex.ToString());
		sb.Append(" meshCount: ");
		sb.AppendLine(currentInstance.mesh.subMeshCount.ToString());
		sb.AppendLine();
		sb.AppendLine("Other gameObjects");
		for (int i = 0; i < combines.Length; i++)
		{
			sb.AppendLine(combines[i].gameObjectName);
		}
		Debug.LogWarning(sb.ToString());
	}

	/// <summary>
	/// The loop length comes from src; each index is written at triangleOffset plus its position
	/// and raised by vertexOffset.
	/// </summary>
	static void CopyTris(int tricount, int[] src, int[] dst, int vertexOffset, int triangleOffset)
	{
		for (int i = 0; i < src.Length; i++)
			dst[i + triangleOffset] = src[i] + vertexOffset;
	}

	/// <summary>
	/// Positions are transformed as points, so the matrix translation applies.
	/// </summary>
	static void Copy(int vertexcount, Vector3[] src, Vector3[] dst, int offset, Matrix4x4 transform)
	{
		for (int i = 0; i < src.Length; i++)
			dst[i + offset] = transform.MultiplyPoint(src[i]);
	}

	/// <summary>
	/// Directions ignore translation; renormalizing undoes the length change from scale or the
	/// inverse transpose.
	/// </summary>
	static void CopyNormal(int vertexcount, Vector3[] src, Vector3[] dst, int offset, Matrix4x4 transform)
	{
		for (int i = 0; i < src.Length; i++)
			dst[i + offset] = transform.MultiplyVector(src[i]).normalized;
	}

	/// <summary>
	/// MultiplyVector takes the xyz of each tangent, and the normalized result comes back with w
	/// zero, so w, the tangent sign, is restored from the source afterwards.
	/// </summary>
	static void CopyTangent(int vertexcount, Vector4[] src, Vector4[] dst, int offset, Matrix4x4 transform)
	{
		for (int i = 0; i < src.Length; i++)
		{
			dst[i + offset] = transform.MultiplyVector(src[i]).normalized;
			dst[i + offset].w = src[i].w;
		}
	}

	/// <summary>
	/// UV sets are copied unchanged, since the instance transform does not apply to them.
	/// </summary>
	static void Copy(int vertexcount, Vector2[] src, Vector2[] dst, int offset)
	{
		for (int i = 0; i < src.Length; i++)
			dst[i + offset] = src[i];
	}

	static void CopyUV2(int vertexcount, Vector2[] src, Vector2[] dst, int offset, Vector4 range)
	{
		for (int i = 0; i < src.Length; i++)
		{
			dst[i + offset] = src[i];
			// Scales by lightmapOffsets.xy and shifts by .zw. Example: uv2 (0.5, 0.5) with offsets
			// (0.25, 0.25, 0.5, 0) becomes (0.625, 0.125).
			dst[i + offset].x = dst[i + offset].x * range.x + range.z;
			dst[i + offset].y = dst[i + offset].y * range.y + range.w;

			if (first)
			{
				Debug.Log("source: " + src[i].ToFormatString("N3") + " new: " + dst[i + offset].ToFormatString("N3") + " range: " + range.ToFormatString("N3"));
				first = false;
			}
		}
	}

	/// <summary>
	/// A mesh without vertex colors gives an empty source, leaving its slots in dst at the default
	/// color of all zeros.
	/// </summary>
	static void CopyColors(int vertexcount, Color[] src, Color[] dst, int offset)
	{
		for (int i = 0; i < src.Length; i++)
			dst[i + offset] = src[i];
	}

	/// <summary>
	/// Gives the same result as CopyTangent, building the Vector3 and Vector4 explicitly; Combine
	/// uses this one.
	/// </summary>
	static void CopyTangents(int vertexcount, Vector4[] src, Vector4[] dst, int offset, Matrix4x4 transform)
	{
		for (int i = 0; i < src.Length; i++)
		{
			Vector4 p = src[i];
			Vector3 temp = new Vector3(p.x, p.y, p.z);
			temp = transform.MultiplyVector(temp).normalized;
			dst[i + offset] = new Vector4(temp.x, temp.y, temp.z, p.w);
		}
	}

	/// <summary>
	/// Per-instance input: the mesh and submesh to take, the world matrix applied to its vertices,
	/// a position used only for grouping distance, uv2 scale and offset in lightmapOffsets, and a
	/// name for the log messages.
	/// </summary>
	public class MeshInstance
	{
		public Vector4 lightmapOffsets;
		public Mesh mesh;
		public int subMeshIndex;
		public Matrix4x4 transform;
		public string gameObjectName;
		public bool combined = false;

		public GameObject combinedMeshObject;

		public Vector3 position;
	}
}
