/*
 * Resources asset holding the host and port used to build content test URLs.
 */
using UnityEngine;

namespace LanleVan.Framework.ContentTester
{
    public class ContentTestServerSettings : ScriptableObject
    {
        public string IPAddess;
        public int Port;
    }
}
