/*
 * Presents a Style as a read-only set of members: its BasedOn, TargetType, IsSealed and resource
 * key, then one keyed member per Setter. Setters are matched to member definitions by dependency
 * property. The key is found by searching the application's resource dictionaries for this same
 * Style instance. Names that are not member keys go to ObjectMemberService.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Markup;

namespace FirstFloor.XamlSpy.Services.Members {
	internal class StyleMemberService : MemberService {
		#region Constants

		public const string BasedOnMember = "BasedOn";
		public const string IsSealedMember = "IsSealed";
		public const string KeyMember = "x:Key";
		public const string TargetTypeMember = "TargetType";

		#endregion

		#region Implementation of IDataSourceService

		#region Properties

		public override bool IsDynamic {
			get {
				return true;
			}
		}

		public override bool IsReadOnly {
			get {
				return true;
			}
		}

		#endregion

		public override bool TryGetValue(object o, string name, out object value) {
			value = null;
			Style style = o.Cast<Style>();

			ObjectMemberService objectService = ServiceProvider.GetService<ObjectMemberService>();

			// Names that fail IsValidMemberKey are read as ordinary properties through
			// ObjectMemberService.
			if (!IsValidMemberKey(name)) {
				return objectService.TryGetValue(o, name, out value);
			}

			// x:Key succeeds even when no key is found, with null as the value.
			if (name == KeyMember) {
				value = LookupStyleKey(style);
				return true;
			}

			string memberName;
			if (!TryParseMemberKey(name, out memberName)) {
				return false;
			}

			LocalTypeDefinition typeDef = style.TargetType.GetTypeDefinition();
			// Looked up on the style's target type, as GetMembers lists the setters; the matching
			// setter is then found by its dependency property.
			LocalMemberDefinition property = typeDef.GetDefinedOrAttachedMemberDefinition(memberName, true);

			// Only the first Setter for that dependency property counts; when there is none, the
			// lookup returns false.
			Setter setter = (from s in style.Setters.OfType<Setter>()
							 where s.Property == property.DependencyProperty
							 select s).FirstOrDefault();
			if (setter != null) {
				value = setter.Value;
				return true;
			}

			return false;
		}

		public override IEnumerable<LocalMemberDefinition> GetDeclaredMemberDefinitions(LocalTypeDefinition typeDef) {
			return ServiceProvider.GetService<ObjectMemberService>().GetDeclaredMemberDefinitions(typeDef);
		}

		public override IEnumerable<LocalMember> GetMembers(object o, bool includeAttached) {
			Style style = o.Cast<Style>();
			yield return new LocalMember { MemberName = BasedOnMember, Value = style.BasedOn };
			yield return new LocalMember { MemberName = TargetTypeMember, Value = style.TargetType };
			yield return new LocalMember { MemberName = IsSealedMember, Value = style.IsSealed };
			yield return new LocalMember { MemberName = KeyMember, Value = LookupStyleKey(style) };
			// Without a TargetType, only the four fixed members are listed.
			if (style.TargetType != null) {
				LocalTypeDefinition typeDefinition = style.TargetType.GetTypeDefinition();
				ObjectMemberService objectMemberService = ServiceProvider.GetService<ObjectMemberService>();

				IEnumerable<LocalMemberDefinition> members = typeDefinition.MemberDefinitions.Concat(objectMemberService.GetAttachedMemberDefinitions());
				foreach (Setter setter in style.Setters.OfType<Setter>()) {
					// A setter is skipped when its property matches neither a definition of the
					// target type nor a discovered attached definition; OfType also leaves out
					// setter bases that are not Setter.
					LocalMemberDefinition member = members.FirstOrDefault(m => m.DependencyProperty == setter.Property);
					if (member == null) {
						continue;
					}
					yield return new LocalMember { MemberName = CreateMemberKey(member.MemberName), Value = setter.Value };
				}
			}
		}

		#endregion

		/// <summary>
		/// Only Application.Current.Resources is searched; without a current application the key is
		/// null.
		/// </summary>
		private static object LookupStyleKey(Style style) {
			if (Application.Current != null) {
				return LookupStyleKey(style, Application.Current.Resources);
			}
			return null;
		}

		/// <summary>
		/// Searches depth-first through the dictionary and its merged dictionaries using an
		/// explicit stack. entry.Value is compared to the style by reference, and the first
		/// matching key is returned.
		/// </summary>
		private static object LookupStyleKey(Style style, ResourceDictionary dictionary) {
			var stack = new Stack<ResourceDictionary>();
			stack.Push(dictionary);
			while (stack.Count > 0) {
				ResourceDictionary current = stack.Pop();
				foreach (DictionaryEntry entry in current) {
					if (entry.Value == style) {
						return entry.Key;
					}
				}

				foreach (ResourceDictionary child in current.MergedDictionaries) {
					stack.Push(child);
				}
			}

			return null;
		}
	}
}
