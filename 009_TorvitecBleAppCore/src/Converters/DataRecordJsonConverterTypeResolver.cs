/*
 * Extends the default System.Text.Json contract resolver so that five model interfaces serialize
 * polymorphically. Each contract is first fetched from the base resolver. When the contract is for
 * a matching interface, it then gets a "$type" discriminator and a list of allowed
 * implementations. Each discriminator value is the type's full name, a comma, and the name of the
 * assembly holding this resolver.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using Torvitec.App.Core.Interfaces;
using Torvitec.BleApp.Core.Models;

namespace Torvitec.BleApp.Core.Converters
{
	public class DataRecordJsonConverterTypeResolver : DefaultJsonTypeInfoResolver
	{
		public override JsonTypeInfo GetTypeInfo(Type type, JsonSerializerOptions options)
		{
			// The base contract is built first, so only its polymorphism options are replaced and
			// everything else the default resolver set up is kept.
			JsonTypeInfo jsonTypeInfo = base.GetTypeInfo(type, options);
			if (jsonTypeInfo.Type == typeof(IAppliance))
			{
				// An appliance implementation not in the list is written as the plain interface
				// contract with no discriminator, and an unknown "$type" on read is not treated as
				// an error.
				jsonTypeInfo.PolymorphismOptions = new()
				{
					TypeDiscriminatorPropertyName = "$type",
					IgnoreUnrecognizedTypeDiscriminators = true,
					UnknownDerivedTypeHandling = JsonUnknownDerivedTypeHandling.FallBackToBaseType,
					DerivedTypes =
					{
						new JsonDerivedType(typeof(Appliance), typeof(Appliance).ToString() + ", " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Name),
						new JsonDerivedType(typeof(UnknownAppliance), typeof(UnknownAppliance).ToString() + ", " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Name),
					},
				};
			}
			else if (jsonTypeInfo.Type == typeof(IKeyInfo))
			{
				// Unlike appliances, writing any IKeyInfo implementation other than KeyInfo throws
				// instead of falling back to the interface.
				jsonTypeInfo.PolymorphismOptions = new()
				{
					TypeDiscriminatorPropertyName = "$type",
					IgnoreUnrecognizedTypeDiscriminators = true,
					UnknownDerivedTypeHandling = JsonUnknownDerivedTypeHandling.FailSerialization,
					DerivedTypes =
					{
						new JsonDerivedType(typeof(KeyInfo), typeof(KeyInfo).ToString() + ", " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Name),
					},
				};
			}
			else if (jsonTypeInfo.Type == typeof(IChannel))
			{
				jsonTypeInfo.PolymorphismOptions = new()
				{
					TypeDiscriminatorPropertyName = "$type",
					IgnoreUnrecognizedTypeDiscriminators = true,
					UnknownDerivedTypeHandling = JsonUnknownDerivedTypeHandling.FallBackToBaseType,
					DerivedTypes =
					{
						new JsonDerivedType(typeof(Channel), typeof(Channel).ToString() + ", " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Name),
					},
				};
			}
			else if (jsonTypeInfo.Type == typeof(IChangeTracking))
			{
				// Channel is the only implementation registered for change tracking, so any other
				// tracked type fails to serialize.
				jsonTypeInfo.PolymorphismOptions = new()
				{
					TypeDiscriminatorPropertyName = "$type",
					IgnoreUnrecognizedTypeDiscriminators = true,
					UnknownDerivedTypeHandling = JsonUnknownDerivedTypeHandling.FailSerialization,
					DerivedTypes =
					{
						new JsonDerivedType(typeof(Channel), typeof(Channel).ToString() + ", " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Name),
					},
				};
			}
			else if (jsonTypeInfo.Type == typeof(IApplianceUserConfiguration))
			{
				// Each of the four user configuration classes gets its own discriminator, and
				// writing any other implementation throws.
				jsonTypeInfo.PolymorphismOptions = new()
				{
					TypeDiscriminatorPropertyName = "$type",
					IgnoreUnrecognizedTypeDiscriminators = true,
					UnknownDerivedTypeHandling = JsonUnknownDerivedTypeHandling.FailSerialization,
					DerivedTypes =
					{
						new JsonDerivedType(typeof(HetsbtApplianceUserConfiguration), typeof(HetsbtApplianceUserConfiguration).ToString() + ", " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Name),
						new JsonDerivedType(typeof(SupraMatic4ApplianceUserConfiguration), typeof(SupraMatic4ApplianceUserConfiguration).ToString() + ", " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Name),
						new JsonDerivedType(typeof(SilentDrive2ApplianceUserConfiguration), typeof(SilentDrive2ApplianceUserConfiguration).ToString() + ", " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Name),
						new JsonDerivedType(typeof(RollMatic2ApplianceUserConfiguration), typeof(RollMatic2ApplianceUserConfiguration).ToString() + ", " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Name),
					},
				};
			}
			// Contracts for every other type pass through exactly as the base resolver built them.
			return jsonTypeInfo;
		}
	}
}
