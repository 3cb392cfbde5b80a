// UniVRM replacement (VRM): reads a VRM 0.x file (a glTF binary, GLB) and builds the avatar from
// its nodes, materials, humanoid bones and blend shape groups; the meta gives title and thumbnail.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using UnityEngine;
using UniHumanoid;

namespace VRM
{
    /// <summary>The parsed file: the glTF JSON and the BIN chunk.</summary>
    public class glTF_VRM
    {
        public JsonElement Json;
        public byte[] Bin;

        public JsonElement Extension => Json.GetProperty("extensions").GetProperty("VRM");
    }

    public class VRMMeta
    {
        public string Title;
        public Texture2D Thumbnail;
    }

    public class VRMImporterContext
    {
        readonly Dictionary<int, Texture2D> textures = new Dictionary<int, Texture2D>();

        public VRMImporterContext()
        {
        }

        public VRMImporterContext(string path)
        {
        }

        public glTF_VRM VRM { get; private set; }
        public GameObject Root { get; internal set; }

        /// <summary>Header "glTF" version 2, a JSON chunk, then a BIN chunk; the JSON must have extensions.VRM.</summary>
        public void ParseVrm(byte[] bytes)
        {
            // Only the magic and the version are checked; the total length and the chunk type
            // fields are not read, unlike UniGLTF, which reads each chunk by its type.
            if (Encoding.ASCII.GetString(bytes, 0, 4) != "glTF" || BitConverter.ToUInt32(bytes, 4) != 2) throw new FormatException("not a GLB file");
            int jsonLength = BitConverter.ToInt32(bytes, 12);
            var vrm = new glTF_VRM { Json = JsonDocument.Parse(bytes.AsMemory(20, jsonLength)).RootElement, Bin = new byte[0] };
            int bin = 20 + jsonLength;
            if (bin + 8 <= bytes.Length) vrm.Bin = bytes.AsSpan(bin + 8, BitConverter.ToInt32(bytes, bin)).ToArray();
            _ = vrm.Extension;
            VRM = vrm;
        }

        public VRMMeta ReadMeta(bool createThumbnail)
        {
            var meta = VRM.Extension.GetProperty("meta");
            int texture = Int(meta, "texture", -1);
            return new VRMMeta
            {
                Title = meta.TryGetProperty("title", out var title) ? title.GetString() : "",
                Thumbnail = createThumbnail && texture >= 0 ? Texture(texture) : null,
            };
        }

        /// <summary>Each glTF texture is decoded once, from its image's bufferView in the BIN chunk.</summary>
        Texture2D Texture(int index)
        {
            if (textures.TryGetValue(index, out var cached)) return cached;
            int image = VRM.Json.GetProperty("textures")[index].GetProperty("source").GetInt32();
            var view = VRM.Json.GetProperty("bufferViews")[VRM.Json.GetProperty("images")[image].GetProperty("bufferView").GetInt32()];
            var texture = new Texture2D(2, 2);
            texture.LoadImage(VRM.Bin.AsSpan(Int(view, "byteOffset", 0), view.GetProperty("byteLength").GetInt32()).ToArray());
            return textures[index] = texture;
        }

        static int Int(JsonElement e, string name, int fallback) => e.TryGetProperty(name, out var v) ? v.GetInt32() : fallback;

        static float[] Floats(JsonElement e, string name, params float[] fallback)
        {
            if (!e.TryGetProperty(name, out var v)) return fallback;
            var a = new float[v.GetArrayLength()];
            for (int i = 0; i < a.Length; i++) a[i] = v[i].GetSingle();
            return a;
        }

        internal GameObject Build()
        {
            var json = VRM.Json;
            var root = new GameObject("VRM");
            var materials = BuildMaterials();
            var nodes = json.GetProperty("nodes");
            var objects = new GameObject[nodes.GetArrayLength()];
            for (int i = 0; i < objects.Length; i++)
            {
                var node = nodes[i];
                objects[i] = new GameObject(node.TryGetProperty("name", out var name) ? name.GetString() : "node" + i);
            }
            foreach (var n in json.GetProperty("scenes")[0].GetProperty("nodes").EnumerateArray()) objects[n.GetInt32()].transform.SetParent(root.transform, false);
            for (int i = 0; i < objects.Length; i++)
            {
                var node = nodes[i];
                var t = objects[i].transform;
                if (node.TryGetProperty("children", out var children))
                {
                    foreach (var c in children.EnumerateArray()) objects[c.GetInt32()].transform.SetParent(t, false);
                }
                var p = Floats(node, "translation", 0, 0, 0);
                var r = Floats(node, "rotation", 0, 0, 0, 1);
                var s = Floats(node, "scale", 1, 1, 1);
                t.localPosition = new Vector3(p[0], p[1], -p[2]);
                t.localRotation = new Quaternion(-r[0], -r[1], r[2], r[3]);
                t.localScale = new Vector3(s[0], s[1], s[2]);
                if (node.TryGetProperty("mesh", out var mesh))
                {
                    var used = new List<Material>();
                    foreach (var prim in json.GetProperty("meshes")[mesh.GetInt32()].GetProperty("primitives").EnumerateArray())
                    {
                        int m = Int(prim, "material", -1);
                        used.Add(m >= 0 ? materials[m] : null);
                    }
                    // A mesh gives only a Renderer that holds the primitives' materials, with no
                    // geometry; UniVRM builds a Mesh and a MeshRenderer or SkinnedMeshRenderer.
                    objects[i].AddComponent<Renderer>().sharedMaterials = used.ToArray();
                }
            }

            var vrm = VRM.Extension;
            var animator = root.AddComponent<Animator>();
            var human = new List<BoneLimit>();
            foreach (var b in vrm.GetProperty("humanoid").GetProperty("humanBones").EnumerateArray())
            {
                var boneName = b.GetProperty("bone").GetString();
                if (!Enum.TryParse(char.ToUpperInvariant(boneName[0]) + boneName.Substring(1), out HumanBodyBones bone)) continue;
                var t = objects[b.GetProperty("node").GetInt32()].transform;
                // The bones are written straight into the Animator; UniVRM builds a humanoid
                // Avatar for it instead.
                animator.bones[(int)bone] = t;
                human.Add(new BoneLimit { humanBone = bone, boneName = t.name });
            }
            root.AddComponent<VRMHumanoidDescription>().Description = new AvatarDescription { human = human.ToArray() };

            var clips = new List<BlendShapeClip>();
            foreach (var g in vrm.GetProperty("blendShapeMaster").GetProperty("blendShapeGroups").EnumerateArray())
            {
                // An unknown presetName fails to parse and leaves preset at Unknown.
                Enum.TryParse(g.GetProperty("presetName").GetString(), true, out BlendShapePreset preset);
                // The clip holds only a preset and a value; UniVRM's clips carry the group's blend
                // shape and material bindings, so setting a value here changes no mesh.
                clips.Add(new BlendShapeClip { preset = preset });
            }
            root.AddComponent<VRMBlendShapeProxy>().clips = clips.ToArray();
            root.AddComponent<VRMLookAtHead>().Head = new OffsetOnTransform { Transform = animator.GetBoneTransform(HumanBodyBones.Head) };
            return root;
        }

        /// <summary>Shader, floats and textures from extensions.VRM.materialProperties (by name, else by index).</summary>
        Material[] BuildMaterials()
        {
            if (!VRM.Json.TryGetProperty("materials", out var list)) return new Material[0];
            var props = VRM.Extension.TryGetProperty("materialProperties", out var mp) ? mp : default;
            var materials = new Material[list.GetArrayLength()];
            for (int i = 0; i < materials.Length; i++)
            {
                var name = list[i].TryGetProperty("name", out var n) ? n.GetString() : "";
                JsonElement? found = null;
                if (props.ValueKind == JsonValueKind.Array)
                {
                    foreach (var p in props.EnumerateArray())
                    {
                        if (found == null && p.TryGetProperty("name", out var pn) && pn.GetString() == name) found = p;
                    }
                    if (found == null && i < props.GetArrayLength()) found = props[i];
                }
                var shader = found != null && found.Value.TryGetProperty("shader", out var sh) ? sh.GetString() : "Standard";
                var material = materials[i] = new Material(Shader.Find(shader)) { name = name };
                if (found == null) continue;
                // Only floatProperties and textureProperties are applied. vectorProperties,
                // keywordMap, tagMap and renderQueue are skipped, and UniVRM sets those too.
                if (found.Value.TryGetProperty("floatProperties", out var floats))
                {
                    foreach (var f in floats.EnumerateObject()) material.SetFloat(f.Name, f.Value.GetSingle());
                }
                if (found.Value.TryGetProperty("textureProperties", out var texs))
                {
                    foreach (var tp in texs.EnumerateObject()) material.SetTexture(tp.Name, Texture(tp.Value.GetInt32()));
                }
            }
            return materials;
        }
    }

    public static class VRMImporter
    {
        static Runner runner;

        /// <summary>Builds over the next frames, as a real load takes a few, on the hidden "[VRMImporter]" object, then calls back.</summary>
        public static void LoadVrmAsync(VRMImporterContext context, Action<GameObject> onLoaded)
        {
            if (runner == null) runner = new GameObject("[VRMImporter]", typeof(Runner)).GetComponent<Runner>();
            runner.StartCoroutine(Load(context, onLoaded));
        }

        static IEnumerator Load(VRMImporterContext context, Action<GameObject> onLoaded)
        {
            yield return null;
            var root = LoadFromBytes(context);
            yield return null;
            onLoaded(root);
        }

        public static GameObject LoadFromBytes(VRMImporterContext context) => context.Root = context.Build();

        sealed class Runner : MonoBehaviour
        {
        }
    }
}
