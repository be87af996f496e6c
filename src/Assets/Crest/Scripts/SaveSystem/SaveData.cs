/*
 * Save and Load work only through the static model that Init builds, so Init must run first. Save
 * writes a Header, then a Body made from the context's objects. Load reads the header, checks its
 * version with IsSupported, and then deserializes the Body into the context's existing objects.
 * Exceptions are logged and turned into a false result or FailedToLoad rather than thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ProtoBuf;
using ProtoBuf.Meta;
using UnityEngine;

/// <summary>
/// Writes and reads the current game: a length-prefixed header followed by everything the
/// ProtoContracts of the context's objects mark, in one graph so that references are kept.
/// </summary>
public static class SaveData
{
    /// <summary>
    /// The factory is looked up by this name. It must be public and static, be declared on the type
    /// itself, take one SerializationContext and return that exact type.
    /// </summary>
    private const string FactoryMethod = "Create";

    private static RuntimeTypeModel model;

    public enum SupportResult
    {
        Supported = 0,
        FailedToLoad,
        UnsupportedVersion
    }

    [ProtoContract]
    public class Header
    {
        [ProtoMember(1)] public int major;
        [ProtoMember(2)] public int minor;
        /// <summary>
        /// Holds DateTime.ToBinary of the save time, which DateTime.FromBinary turns back into a
        /// DateTime.
        /// </summary>
        [ProtoMember(3)] public long date;
    }

    [ProtoContract]
    private class Body
    {
        [ProtoMember(1)] public GameTime gameTime;
        [ProtoMember(2)] public GameTimeSpeeds gameTimeSpeeds;
        [ProtoMember(3)] public World world;
        [ProtoMember(4)] public Map map;
        [ProtoMember(5)] public CommandmentManager cmdManager;
        [ProtoMember(6)] public CameraTransform camera;
        [ProtoMember(7)] public Statistics statistics;

        /// <summary>
        /// Used when protobuf-net has to create a Body itself.
        /// </summary>
        public Body() { }

        /// <summary>
        /// Load passes a Body built this way, so the loaded data merges into the objects the
        /// context already holds instead of into new ones.
        /// </summary>
        public Body(SaveDataContext context)
        {
            gameTime = context.gameTime;
            gameTimeSpeeds = context.gameTimeSpeeds;
            world = context.world;
            map = context.map;
            cmdManager = context.cmdManager;
            camera = context.camera;
            statistics = context.statistics;
        }
    }

    public static void Init()
    {
        model = RuntimeTypeModel.Create();
        // Types first met while saving or loading are added to the model with default handling.
        model.AutoAddMissingTypes = true;

        AddUnityTypes(model);

        // Every saved type, so that objects living in the scene (prefab instances) are spawned by their own
        // static Create(SerializationContext) when the save file holds one that does not exist yet.
        var types = typeof(SaveData).Assembly.GetTypes();
        for (int i = 0; i < types.Length; ++i)
        {
            var type = types[i];
            // Open generic definitions can't be added to a model; closed generic wrappers are
            // picked up by the loop further down.
            if (type.IsGenericTypeDefinition || !Attribute.IsDefined(type, typeof(ProtoContractAttribute), false))
                continue;

            // Passing true makes the model read the type's ProtoContract and ProtoMember
            // attributes.
            var metaType = model.Add(type, true);
            var factory = type.GetMethod(FactoryMethod, BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly,
                null, new[] { typeof(SerializationContext) }, null);
            // With a factory set, protobuf-net calls it instead of a constructor when it must
            // create an instance (Island.Create is one such method).
            if (factory != null && factory.ReturnType == type)
            {
                metaType.SetFactory(factory);
            }
        }

        // Saved wrappers of other types (ProtoWrap.Queue<T>...) as the members use them.
        var pending = new Queue<MetaType>(model.GetTypes().Cast<MetaType>());
        // Each newly added wrapper type is queued in turn, so wrappers nested in wrappers are
        // found too. The IsDefined check stops a type from being added twice, which lets the loop
        // end.
        while (pending.Count > 0)
        {
            foreach (ValueMember member in pending.Dequeue().GetFields())
            {
                // For a list or array member ItemType is the element type; for a single member it
                // is null and the member's own type is checked.
                var type = member.ItemType ?? member.MemberType;
                if (type.IsGenericType && !model.IsDefined(type) && Attribute.IsDefined(type, typeof(ProtoContractAttribute), false))
                {
                    pending.Enqueue(model.Add(type, true));
                }
            }
        }

        // A type marked AsReferenceDefault is saved as a reference wherever it is held, in lists and arrays too
        // (protobuf-net applies the mark only to single members, and only of types already in the model).
        foreach (MetaType metaType in model.GetTypes())
        {
            foreach (ValueMember member in metaType.GetFields())
            {
                var type = member.ItemType ?? member.MemberType;
                // References apply only to reference types, so struct members are left as they
                // are.
                if (!member.AsReference && !type.IsValueType && model.IsDefined(type) && model[type].AsReferenceDefault)
                {
                    member.AsReference = true;
                }

                // A saved dictionary replaces the entries its object starts with (Awake fills some), as a loaded value does.
                if (member.MemberType.IsGenericType && member.MemberType.GetGenericTypeDefinition() == typeof(Dictionary<,>))
                {
                    member.OverwriteList = true;
                }
            }
        }
    }

    /// <summary>
    /// The Unity structs carry no ProtoContract. They are added without default behaviour and saved
    /// through surrogate structs, converted by their implicit operators.
    /// </summary>
    public static void AddUnityTypes(RuntimeTypeModel model)
    {
        model.Add(typeof(Vector2), false).SetSurrogate(typeof(Vector2Surrogate));
        model.Add(typeof(Vector3), false).SetSurrogate(typeof(Vector3Surrogate));
        model.Add(typeof(Quaternion), false).SetSurrogate(typeof(QuaternionSurrogate));
        model.Add(typeof(Color32), false).SetSurrogate(typeof(Color32Surrogate));
    }

    public static SupportResult IsSupported(Header header)
    {
        // LoadHeader returns null when reading fails.
        if (header == null)
            return SupportResult.FailedToLoad;

        // The major number must match exactly, while the minor number may be older or equal: a 2.3
        // game loads 2.0 to 2.3 saves but refuses 2.4 or 3.0.
        if (header.major != Version.MAJOR || header.minor > Version.MINOR)
            return SupportResult.UnsupportedVersion;

        return SupportResult.Supported;
    }

    /// <summary>
    /// All the work happens before the coroutine ends on its only yield, and the result is set on
    /// the owner even when saving fails.
    /// </summary>
    public static IEnumerator Save(Stream stream, SaveDataContext context, Future<bool>.Owner result)
    {
        var header = new Header()
        {
            major = Version.MAJOR,
            minor = Version.MINOR,
            date = DateTime.Now.ToBinary()
        };

        bool saved = true;
        try
        {
            // The field number 1 and the Base128 prefix must match LoadHeader, so the header can
            // be read without reading the body.
            model.SerializeWithLengthPrefix(stream, header, typeof(Header), PrefixStyle.Base128, 1);
            // The context object is passed through so factories such as Island.Create can cast it
            // back to SaveDataContext.
            model.Serialize(stream, new Body(context), new SerializationContext() { Context = context });
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
            saved = false;
        }

        result.SetValue(saved);
        yield break;
    }

    public static SupportResult Load(Stream stream, SaveDataContext context)
    {
        // Reading the header moves the stream past it, so deserialization below starts at the
        // body.
        var support = IsSupported(LoadHeader(stream));
        if (support != SupportResult.Supported)
            return support;

        try
        {
            model.Deserialize(stream, new Body(context), typeof(Body), new SerializationContext() { Context = context });
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
            return SupportResult.FailedToLoad;
        }

        return SupportResult.Supported;
    }

    public static Header LoadHeader(Stream stream)
    {
        try
        {
            // With null as the value, protobuf-net creates a new Header.
            return (Header)model.DeserializeWithLengthPrefix(stream, null, typeof(Header), PrefixStyle.Base128, 1);
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
        }

        return null;
    }

    #region Unity types
    /// <summary>
    /// The field numbers are what is written to the file, so renumbering makes existing saves read
    /// wrongly.
    /// </summary>
    [ProtoContract]
    private struct Vector2Surrogate
    {
        [ProtoMember(1)] public float x;
        [ProtoMember(2)] public float y;

        /// <summary>
        /// These conversions are what protobuf-net calls to go from the Unity type to the surrogate
        /// and back.
        /// </summary>
        public static implicit operator Vector2Surrogate(Vector2 value) { return new Vector2Surrogate() { x = value.x, y = value.y }; }
        public static implicit operator Vector2(Vector2Surrogate value) { return new Vector2(value.x, value.y); }
    }

    [ProtoContract]
    private struct Vector3Surrogate
    {
        [ProtoMember(1)] public float x;
        [ProtoMember(2)] public float y;
        [ProtoMember(3)] public float z;

        public static implicit operator Vector3Surrogate(Vector3 value) { return new Vector3Surrogate() { x = value.x, y = value.y, z = value.z }; }
        public static implicit operator Vector3(Vector3Surrogate value) { return new Vector3(value.x, value.y, value.z); }
    }

    [ProtoContract]
    private struct QuaternionSurrogate
    {
        [ProtoMember(1)] public float x;
        [ProtoMember(2)] public float y;
        [ProtoMember(3)] public float z;
        [ProtoMember(4)] public float w;

        public static implicit operator QuaternionSurrogate(Quaternion value) { return new QuaternionSurrogate() { x = value.x, y = value.y, z = value.z, w = value.w }; }
        public static implicit operator Quaternion(QuaternionSurrogate value) { return new Quaternion(value.x, value.y, value.z, value.w); }
    }

    [ProtoContract]
    private struct Color32Surrogate
    {
        [ProtoMember(1)] public byte r;
        [ProtoMember(2)] public byte g;
        [ProtoMember(3)] public byte b;
        [ProtoMember(4)] public byte a;

        public static implicit operator Color32Surrogate(Color32 value) { return new Color32Surrogate() { r = value.r, g = value.g, b = value.b, a = value.a }; }
        public static implicit operator Color32(Color32Surrogate value) { return new Color32(value.r, value.g, value.b, value.a); }
    }
    #endregion
}
