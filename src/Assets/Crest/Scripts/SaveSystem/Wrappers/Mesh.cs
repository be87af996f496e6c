using ProtoBuf;
using UnityEngine;

namespace ProtoWrap
{
    [ProtoContract, IgnoreAutoProtobuf]
    public class Mesh
    {
        [ProtoMember(1)]
        private string name;
        [ProtoMember(2)]
        private Vector3[] vertices;
        [ProtoMember(3, IsPacked = true)]
        private int[] triangles;

        public Mesh() { }

        public static implicit operator UnityEngine.Mesh(Mesh mesh)
        {
            if (mesh == null)
            {
                return null;
            }

            var result = Memory.New<UnityEngine.Mesh>();
            result.name = mesh.name;
            result.vertices = mesh.vertices;
            // Triangles are assigned after vertices because Unity rejects indices that point past
            // the current vertex count.
            result.triangles = mesh.triangles;
            return result;
        }

        public static implicit operator Mesh(UnityEngine.Mesh ueMesh)
        {
            if (ueMesh == null)
            {
                return null;
            }

            var result = Memory.New<Mesh>();
            result.name = ueMesh.name;
            result.vertices = ueMesh.vertices;
            result.triangles = ueMesh.triangles;
            return result;
        }
    }
}
