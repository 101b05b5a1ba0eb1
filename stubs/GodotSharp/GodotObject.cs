// Stand-in for the Godot engine, not the real GodotSharp: GodotObject, RefCounted, Resource and the
// script-reload serialization info.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Godot
{
    public partial class GodotObject : IDisposable
    {
        private const BindingFlags InstanceMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static long _nextInstanceId = 1;

        private readonly ulong _instanceId = (ulong)Interlocked.Increment(ref _nextInstanceId);
        private readonly Dictionary<string, Variant> _meta = new();
        internal bool IsFreed;

        public class PropertyName
        {
        }

        public class MethodName
        {
        }

        public ulong GetInstanceId() => _instanceId;

        public static bool IsInstanceValid(GodotObject instance) => instance != null && !instance.IsFreed;

        /// <summary>
        /// This only marks the object as freed, whereas Godot destroys the engine object.
        /// </summary>
        public virtual void Free() => IsFreed = true;

        public void Dispose() => Dispose(true);

        protected virtual void Dispose(bool disposing) { }

        public virtual void _Notification(int what) { }

        protected internal virtual void SaveGodotObjectData(Bridge.GodotSerializationInfo info) { }

        public bool HasMeta(StringName name) => _meta.ContainsKey(name);

        public Variant GetMeta(StringName name, Variant @default = default) => _meta.TryGetValue(name, out var value) ? value : @default;


        public bool HasMethod(StringName method) => GetType().GetMethods(InstanceMembers).Any(m => m.Name == method);

        public Variant Call(StringName method, params Variant[] args)
        {
            var target = GetType().GetMethods(InstanceMembers)
                .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length)
                ?? throw new MissingMethodException(GetType().Name, method);
            var parameters = target.GetParameters();
            var values = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
                values[i] = args[i].ConvertTo(parameters[i].ParameterType);
            return Variant.CreateFrom(target.Invoke(this, values));
        }

        public Variant CallDeferred(StringName method, params Variant[] args)
        {
            SceneTree.Current?.Defer(() =>
            {
                if (IsInstanceValid(this))
                    Call(method, args);
            });
            return default;
        }

        public void Set(StringName property, Variant value)
        {
            // An unknown property throws MissingMemberException here, whereas Godot's Set leaves
            // the object unchanged.
            var member = FindProperty(property) ?? throw new MissingMemberException(GetType().Name, property);
            member.SetValue(this, value.ConvertTo(member.PropertyType));
        }

        public Variant Get(StringName property) => Variant.CreateFrom(FindProperty(property)?.GetValue(this));

        private PropertyInfo FindProperty(string name)
        {
            // Engine properties are snake_case ("visible"); their C# names are PascalCase ("Visible").
            string pascal = string.Concat(name.Split('_').Select(p => p.Length == 0 ? p : char.ToUpperInvariant(p[0]) + p[1..]));
            return GetType().GetProperty(name, InstanceMembers) ?? GetType().GetProperty(pascal, InstanceMembers);
        }
    }

    public partial class RefCounted : GodotObject
    {
    }

    public partial class Resource : RefCounted
    {
        public string ResourcePath { get; set; } = string.Empty;

        /// <summary>
        /// The subresources argument is ignored and the copy is always shallow, whereas Godot's
        /// Duplicate(true) also copies the subresources.
        /// </summary>
        public Resource Duplicate(bool subresources = false) => (Resource)MemberwiseClone();
    }
}

namespace Godot.Bridge
{
    public sealed class GodotSerializationInfo
    {
        internal readonly Dictionary<string, Variant> Properties = new();

        public void AddProperty(StringName name, Variant value) => Properties[name] = value;
    }
}
