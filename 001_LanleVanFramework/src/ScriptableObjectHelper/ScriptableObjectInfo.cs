/*
 * Attribute that holds an optional asset path. Path defaults to empty, so HasPath stays false
 * until a nonempty path is given.
 */
using System;
using UnityEngine;

namespace LanleVan.Framework.ScriptableObjectHelper {
    public class ScriptableObjectInfo : Attribute {
        public ScriptableObjectInfo() {
            Path = string.Empty;
        }
        public string Path { get; set; }
        public bool HasPath {
            get {
                return !string.IsNullOrEmpty(Path);
            }
        }
    }
}
