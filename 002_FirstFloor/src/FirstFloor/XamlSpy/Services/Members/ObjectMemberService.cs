/*
 * Reads, writes and lists the members of arbitrary objects through reflection and WPF dependency
 * properties. A type's member definitions come from its own public non-indexed instance properties
 * plus its public static DependencyProperty fields, which become attached members. Attached
 * definitions from the loaded assemblies are discovered on first use and cached, so GetMembers can
 * show attached values on any object that fits their target type. Reads pass through CanReadFrom
 * and GetValue, and writes through the private SetValue, which choose between the dependency
 * property, the PropertyInfo and the getter or setter methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Reflection;
using System.Windows;
using FirstFloor.XamlSpy.Services.Log;

namespace FirstFloor.XamlSpy.Services.Members {

	internal class ObjectMemberService : MemberService {

		private Logger logger = LogManager.GetLogger("ObjectMemberService");

		#region Implementation of IDataSourceService

		#region Properties

		public override bool IsDynamic {
			get {
				return false;
			}
		}

		public override bool IsReadOnly {
			get {
				return false;
			}
		}

		#endregion

		/// <summary>
		/// Definitions come from the type's own instance properties and from its public static
		/// DependencyProperty fields. DeclaredOnly leaves out inherited properties, and indexers
		/// are skipped because they need arguments. Without FlattenHierarchy, GetFields returns
		/// only statics declared on this type. Null results from either factory are dropped.
		/// </summary>
		public override IEnumerable<LocalMemberDefinition> GetDeclaredMemberDefinitions(LocalTypeDefinition typeDef) {
			if (typeDef == null) {
				throw new ArgumentNullException("typeDef");
			}

			Type type = typeDef.Type;
			var properties = from property in
								type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)
							where property.GetIndexParameters().Any() == false
							select LocalMemberDefinition.CreateMemberDefinition(property, false);

			var attachedProperties = from field in type.GetFields(BindingFlags.Public | BindingFlags.Static)
								where field.FieldType == typeof(DependencyProperty)
								select LocalMemberDefinition.CreateAttachedMemberDefinition(field);

			properties = properties.Concat(attachedProperties);
			return properties.Where(p => p != null);
		}

		#region Get*Value

		/// <summary>
		/// Returns false when the name has no definition or CanReadFrom rejects the object;
		/// exceptions thrown by GetValue are not caught here.
		/// </summary>
		public override bool TryGetValue(object o, string name, out object value) {
			LocalMemberDefinition memberDef;
			if (o.GetTypeDefinition().TryGetDefinedOrAttachedMemberDefinition(name, out memberDef)
				&& CanReadFrom(o, memberDef)) {
				value = GetValue(o, memberDef);
				return true;
			}

			value = null;
			return false;
		}

		public override IEnumerable<LocalMember> GetMembers(object o, bool includeAttached) {
			// The type's own attached definitions are removed. When includeAttached is set, the
			// global cache is appended instead, and CanReadFrom then keeps only those attached
			// members whose target type the object fits.
			IEnumerable<LocalMemberDefinition> memberDefs = o.GetTypeDefinition().MemberDefinitions.Where(p => !p.IsAttached);
			if (includeAttached) {
				memberDefs = memberDefs.Concat(GetAttachedMemberDefinitions());
			}
			memberDefs = memberDefs.Where(member => !member.IsHidden && CanReadFrom(o, member));

			foreach (LocalMemberDefinition memberDef in memberDefs) {
				//adding the result of GetValue call directly might throw exceptions!
				object value;
				try {
					value = GetValue(o, memberDef);
				} catch (Exception e) {
					// A failing getter does not end the sequence: the exception object becomes
					// that member's value.
					value = e;
				}

				LocalMember member = new LocalMember {
					MemberName = memberDef.MemberName,
					Value = value
				};
				// The serialized default is copied only when the definition has one and is left
				// unset otherwise.
				if (memberDef.HasDefaultValue) {
					member.DefaultValueSerialized = memberDef.DefaultValueSerialized;
				}
				yield return member;
			}
		}

		#endregion

		#region Set*Value

		public override void SetValue(object o, string name, object value) {
			// Handed to the private SetValue overload, which picks how the member is written.
			LocalMemberDefinition memberDef = o.GetTypeDefinition().GetDefinedOrAttachedMemberDefinition(name, false);
			SetValue(o, memberDef, value);
		}

		public override void ClearValue(object o, string name) {
			// Clearing goes through the definition's DependencyProperty on the object as a
			// DependencyObject, so members without a dependency property cannot be cleared this
			// way.
			DependencyObject d = o.Cast<DependencyObject>();
			LocalMemberDefinition memberDef = o.GetTypeDefinition().GetDefinedOrAttachedMemberDefinition(name, true);
			d.ClearValue(memberDef.DependencyProperty);
		}

		#endregion

		#endregion

		#region AttachedMemberDefinitions

		/// <summary>
		/// Cache of attached member definitions keyed by MemberName. It stays null until
		/// AttachedMemberDefinitions first builds it and is never rebuilt afterwards, so assemblies
		/// loaded later add nothing.
		/// </summary>
		private Dictionary<string, LocalMemberDefinition> attachedMemberDefs;

		private Dictionary<string, LocalMemberDefinition> AttachedMemberDefinitions {
			get {
				if (attachedMemberDefs == null) {
					DateTime start = DateTime.Now;
					// Takes the declared definitions of each candidate owner type and keeps the
					// attached ones. Duplicates are removed with PropertyNameComparer before
					// ToDictionary, which throws ArgumentException on a repeated MemberName key.
					// The elapsed time is logged once.
					attachedMemberDefs = (from a in
											 GetAttachedPropertyOwnerCandidates()
												.Select(type => new { type, typeDef = type.GetTypeDefinition() })
												.SelectMany(a => a.typeDef.DeclaredMemberDefinitions,
															(a, property) => new { a.typeDef, property })
												.Where(a => a.property.IsAttached)
											 select a.property).Distinct(new PropertyNameComparer())
						.ToDictionary(m => m.MemberName);
					logger.Info("Discovering {0} attached properties took {1}ms", attachedMemberDefs.Count, (DateTime.Now - start).TotalMilliseconds);
				}
				return attachedMemberDefs;
			}
		}

		public IEnumerable<LocalMemberDefinition> GetAttachedMemberDefinitions() {
			return AttachedMemberDefinitions.Values;
		}

		public LocalMemberDefinition GetAttachedMemberDefinition(string memberName) {
			LocalMemberDefinition memberDef;
			if (AttachedMemberDefinitions.TryGetValue(memberName, out memberDef)) {
				return memberDef;
			}

			return null;
		}

		/// <summary>
		/// An assembly is skipped when it is dynamic (GetExportedTypes is not supported on those),
		/// when it is this service's own assembly, or when IsOrHasReference against the
		/// DependencyProperty assembly yields false. The query is deferred until the cache
		/// enumerates it.
		/// </summary>
		private static IEnumerable<Type> GetAttachedPropertyOwnerCandidates() {
			// store the containing assembly of this type, so
			// DependencyObject will be accepted
			Assembly refAssembly = typeof (DependencyProperty).GetAssembly();
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
			Assembly xamlspyAssembly = typeof (ObjectMemberService).GetAssembly();

			return (from assembly in
						assemblies.Where(
							assembly => assembly.IsDynamic == false && assembly != xamlspyAssembly && assembly.IsOrHasReference(refAssembly) != false)
						.SelectMany(assembly => assembly.GetExportedTypesEx(), (assembly, type) => new { assembly, type })
						.Where(a => IsAttachedPropertyOwnerCandidate(a.type))
					select assembly.type);
		}

		/// <summary>
		/// A type qualifies when it is a non-generic class with at least one public static
		/// DependencyProperty field; GetFields without FlattenHierarchy sees only the type's own
		/// statics.
		/// </summary>
		private static bool IsAttachedPropertyOwnerCandidate(Type type) {
			if (type.IsClass && !type.IsGenericType) {
				return type.GetFields(BindingFlags.Public | BindingFlags.Static).Any(f => f.FieldType == typeof(DependencyProperty));
			}

			return false;
		}

		#endregion

		#region Helpers

		/// <summary>
		/// A member is readable when it has a DependencyProperty or a readable PropertyInfo; a
		/// definition with only a Getter returns false here. The object must then be assignable to
		/// the declaring type, or, for attached members, to the attached target type.
		/// </summary>
		private static bool CanReadFrom(object o, LocalMemberDefinition memberDef) {
			if (o == null) {
				throw new ArgumentNullException("o");
			}

			if (memberDef == null) {
				throw new ArgumentNullException("memberDef");
			}

			if (memberDef.DependencyProperty == null) {
				if (memberDef.PropertyInfo == null || !memberDef.PropertyInfo.CanRead) {
					return false;
				}
			}

			LocalTypeDefinition declaringTypeDef = memberDef.DeclaringTypeDefinition;
			if (memberDef.IsAttached) {
				declaringTypeDef = memberDef.AttachedTargetTypeDefinition;
			}

			return declaringTypeDef.Type.IsAssignableFromEx(o.GetType());
		}

		private static object GetValue(object target, LocalMemberDefinition memberDef) {
			if (target == null) {
				throw new ArgumentNullException("target");
			}

			if (memberDef == null) {
				throw new ArgumentNullException("memberDef");
			}

			// A dependency property takes precedence over any CLR property, so its value comes
			// from DependencyObject.GetValue.
			if (memberDef.DependencyProperty != null) {
				return target.Cast<DependencyObject>().GetValue(memberDef.DependencyProperty);
			} else {
				// Workaround for the issue of FrameworkElement.Resources: 
				// dot-net tries to initialize it anyway, which has
				// unpleasant side effects
				if (memberDef.MemberName == "Resources" && memberDef.DeclaringTypeDefinition == LocalTypeDefinition.GetTypeDefinition(typeof (FrameworkElement))) {
					ResourceDictionary dictionary = ((FrameworkElement) target).Resources;
					// An empty Resources dictionary with no merged dictionaries is reported as
					// null instead of as an empty dictionary.
					if (dictionary.Count == 0 && dictionary.MergedDictionaries.Count == 0) {
						return null;
					}
				}

				// Fallback order: a readable PropertyInfo, then the Getter invoked with no
				// arguments, otherwise ArgumentException.
				if (memberDef.PropertyInfo != null && memberDef.PropertyInfo.CanRead) {
					return memberDef.PropertyInfo.GetValue(target, null);
				} else if (memberDef.Getter != null) {
					return memberDef.Getter.Invoke(target, null);
				} else {
                    throw new ArgumentException(TextFormatter.Format("Member {0} does not support reading", memberDef.MemberName));
				}
			}
		}

		private static void SetValue(object target, LocalMemberDefinition memberDef, object value) {
			if (target == null) {
				throw new ArgumentNullException("target");
			}

			if (memberDef == null) {
				throw new ArgumentNullException("memberDef");
			}

			// Unlike GetValue, writes try the writable CLR property first, then the Setter with
			// the value as its only argument, and the dependency property last.
			if (memberDef.PropertyInfo != null && memberDef.PropertyInfo.CanWrite) {
				memberDef.PropertyInfo.SetValue(target, value, null);
			} else if (memberDef.Setter != null) {
				memberDef.Setter.Invoke(target, new object[] { value });
			} else if (memberDef.DependencyProperty != null) {
				target.Cast<DependencyObject>().SetValue(memberDef.DependencyProperty, value);
			} else {
                throw new ArgumentException(TextFormatter.Format("Member {0} does not support writing", memberDef.MemberName));
			}
		}

		#endregion
	}
}
