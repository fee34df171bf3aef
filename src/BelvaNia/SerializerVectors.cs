/*
 * Reads a Unity Vector3 or Quaternion as consecutive floats (x, y, z, then w for a quaternion)
 * through this serializer's own float reader.
 */
using System.IO;
using UnityEngine;

namespace BelvaNia {
    partial class Serializer {
        bool ISerializer<Vector3>.Read(Stream s, out Vector3 v) {
            float x, y, z;
            var floats = (ISerializer<float>)this;
            // The non-short-circuit & runs every float read even after one fails, so the result is
            // false if any read failed.
            bool ok = floats.Read(s, out x) & floats.Read(s, out y) & floats.Read(s, out z);
            v = new Vector3(x, y, z);
            return ok;
        }

        bool ISerializer<Quaternion>.Read(Stream s, out Quaternion v) {
            float x, y, z, w;
            var floats = (ISerializer<float>)this;
            bool ok = floats.Read(s, out x) & floats.Read(s, out y) & floats.Read(s, out z) & floats.Read(s, out w);
            v = new Quaternion(x, y, z, w);
            return ok;
        }
    }
}
