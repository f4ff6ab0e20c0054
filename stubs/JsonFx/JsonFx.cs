// Stand-in for JsonFx 1.x (JsonFx.Json): JsonReader.Deserialize<T>, JsonWriter.Serialize and the
// attributes the game puts on its data classes. The work is handed on to Newtonsoft.Json, set up
// to behave as the game's data needs:
// - public fields and public read/write properties, under their names as written; static members,
//   read-only members and [JsonIgnore] members are left out; a class marked
//   [JsonSerializationMode(OptIn)] gives only its [JsonSerialize] members;
// - members in declaration order, base class first (so a save whose base declares `hash` first
//   starts with {"hash":);
// - nulls are written (so a cleared hash is still the first key); enums as their names; DateTime
//   keeps its kind and full precision; the obscured (anti-cheat) types as their plain values;
// - reading fills members by exact name, ignores unknown ones and replaces (does not merge into)
//   collections a constructor made.
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Reflection;
using CodeStage.AntiCheat.ObscuredTypes;
using NJ = Newtonsoft.Json;
using NJS = Newtonsoft.Json.Serialization;

namespace JsonFx.Json
{
	public enum JsonSerializationModes { OptIn = 1 }

	/// <summary>Leaves a field or property out of the JSON form.</summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class JsonIgnoreAttribute : Attribute { }

	/// <summary>Puts a member into the JSON form of a class in OptIn mode.</summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class JsonSerializeAttribute : Attribute { }

	/// <summary>OptIn (the only mode the game uses): only [JsonSerialize] members are written and read.</summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = true)]
	public sealed class JsonSerializationModeAttribute : Attribute
	{
		public JsonSerializationModeAttribute(JsonSerializationModes mode) { }
	}

	public static class JsonReader
	{
		public static T Deserialize<T>(string value)
		{
			return NJ.JsonConvert.DeserializeObject<T>(value, JsonFxSettings.Settings);
		}
	}

	public static class JsonWriter
	{
		public static string Serialize(object value)
		{
			return NJ.JsonConvert.SerializeObject(value, JsonFxSettings.Settings);
		}
	}

	static class JsonFxSettings
	{
		internal static readonly NJ.JsonSerializerSettings Settings = new NJ.JsonSerializerSettings
		{
			ContractResolver = new JsonFxContractResolver(),
			Converters = { new NJ.Converters.StringEnumConverter(), new ObscuredConverter() },
			Formatting = NJ.Formatting.None,
			NullValueHandling = NJ.NullValueHandling.Include,
			MissingMemberHandling = NJ.MissingMemberHandling.Ignore,
			ObjectCreationHandling = NJ.ObjectCreationHandling.Replace,
			ConstructorHandling = NJ.ConstructorHandling.AllowNonPublicDefaultConstructor,
			DateParseHandling = NJ.DateParseHandling.None,
			DateTimeZoneHandling = NJ.DateTimeZoneHandling.RoundtripKind,
		};
	}

	/// <summary>Picks the members JsonFx would: see the top of this file.</summary>
	sealed class JsonFxContractResolver : NJS.DefaultContractResolver
	{
		protected override List<MemberInfo> GetSerializableMembers(Type objectType)
		{
			var chain = new List<Type>();
			for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
			bool onlyMarked = objectType.IsDefined(typeof(JsonSerializationModeAttribute), true);

			var members = new List<MemberInfo>();
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly;
			foreach (Type t in chain)
			{
				foreach (FieldInfo f in t.GetFields(flags))
					if (!f.IsInitOnly && !f.IsLiteral) Add(members, f, onlyMarked);
				foreach (PropertyInfo p in t.GetProperties(flags))
					if (p.GetGetMethod() != null && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0) Add(members, p, onlyMarked);
			}
			return members;
		}

		static void Add(List<MemberInfo> members, MemberInfo m, bool onlyMarked)
		{
			if (m.IsDefined(typeof(JsonIgnoreAttribute), true)) return;
			if (onlyMarked && !m.IsDefined(typeof(JsonSerializeAttribute), true)) return;
			// a member hiding a base member of the same name takes its place
			members.RemoveAll(other => other.Name == m.Name);
			members.Add(m);
		}

		protected override NJS.JsonProperty CreateProperty(MemberInfo member, NJ.MemberSerialization memberSerialization)
		{
			NJS.JsonProperty property = base.CreateProperty(member, memberSerialization);
			property.Readable = true;
			property.Writable = true;
			return property;
		}
	}

	/// <summary>The obscured types go to and from JSON as their plain values.</summary>
	sealed class ObscuredConverter : NJ.JsonConverter
	{
		public override bool CanConvert(Type t)
		{
			return t == typeof(ObscuredInt) || t == typeof(ObscuredLong) || t == typeof(ObscuredULong)
				|| t == typeof(ObscuredFloat) || t == typeof(ObscuredDouble) || t == typeof(ObscuredString);
		}

		public override void WriteJson(NJ.JsonWriter writer, object value, NJ.JsonSerializer serializer)
		{
			switch (value)
			{
				case ObscuredInt v: writer.WriteValue((int)v); break;
				case ObscuredLong v: writer.WriteValue((long)v); break;
				case ObscuredULong v: writer.WriteValue((ulong)v); break;
				case ObscuredFloat v: writer.WriteValue((float)v); break;
				case ObscuredDouble v: writer.WriteValue((double)v); break;
				case ObscuredString v: writer.WriteValue((string)v); break;
				default: writer.WriteNull(); break;
			}
		}

		public override object ReadJson(NJ.JsonReader reader, Type t, object existingValue, NJ.JsonSerializer serializer)
		{
			object raw = reader.Value;
			if (t == typeof(ObscuredString)) return (ObscuredString)(raw == null ? null : Convert.ToString(raw, System.Globalization.CultureInfo.InvariantCulture));
			if (raw is string s) raw = double.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
			if (raw == null) raw = 0;
			if (t == typeof(ObscuredULong)) return (ObscuredULong)(raw is BigInteger b ? (ulong)b : Convert.ToUInt64(raw));
			if (raw is BigInteger big) raw = (double)big;
			if (t == typeof(ObscuredInt)) return (ObscuredInt)Convert.ToInt32(raw);
			if (t == typeof(ObscuredLong)) return (ObscuredLong)Convert.ToInt64(raw);
			if (t == typeof(ObscuredFloat)) return (ObscuredFloat)Convert.ToSingle(raw);
			return (ObscuredDouble)Convert.ToDouble(raw);
		}
	}
}
