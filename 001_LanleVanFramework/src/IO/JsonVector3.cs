/*
 * Plain mutable copies of a Unity vector and bounding box with public fields, for code that
 * handles them as data; each type converts from its Unity type and back.
 */
using UnityEngine;

namespace LanleVan.Framework.IO {
	public class JsonVector3
	{
		public float x, y, z;
		
		public Vector3 ToUnityVector3() {
			return new Vector3(x, y, z);
		}

		public JsonVector3(){}
		
		public JsonVector3(Vector3 vector){
			x = vector.x;
			y = vector.y;
			z = vector.z;
		}
	
		public static JsonVector3 zero = new JsonVector3(Vector3.zero);
	    public static JsonVector3 one = new JsonVector3(Vector3.one);
	}

	public class JsonBounds {
	    public JsonVector3	center;  
	    public JsonVector3	size;            	    public JsonVector3	extents; public JsonVector3	min; public JsonVector3	max; 
	    public JsonBounds() {
	    }

	    public JsonBounds(Bounds bounds) {
	    	center  = new JsonVector3(bounds.center);
	    	extents = new JsonVector3(bounds.extents);
	    	max     = new JsonVector3(bounds.max);
	    	min     = new JsonVector3(bounds.min);
	    	size    = new JsonVector3(bounds.size);
	    }

	  	public Bounds ToUnityBounds() {
	  		// Only center and size are read back, so extents, min and max are ignored, and both
	  		// must be set or this call throws.
	  		return new Bounds(center.ToUnityVector3(), size.ToUnityVector3());
	  	}
	}
}
