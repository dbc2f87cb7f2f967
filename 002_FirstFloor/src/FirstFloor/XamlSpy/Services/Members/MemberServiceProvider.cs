/*
 * Picks the member service for a type by running a fixed sequence of type checks and returning,
 * from the shared service provider, the service for the first check that matches. The order of the
 * checks decides the result whenever a type fits more than one, and the object service is the
 * fallback when none fits.
 */
using System;
using System.Windows.Automation.Peers;
using System.Windows;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
namespace FirstFloor.XamlSpy.Services.Members {
	/// <summary>
	/// Provides the member service
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	public class MemberServiceProvider : IService {
		/// <summary>
		/// Gets the member service for the specified type.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <returns></returns>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity"), SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		public virtual IMemberService GetMemberService(Type type) {
			if(type == null)
				throw new ArgumentNullException("type");

			// Automation peers and styles are tested before any collection interface, so these
			// types get their own services even if they also implement a collection interface.
			if(typeof(AutomationPeer).IsAssignableFromEx(type))
				return ServiceProvider.GetService<AutomationPeerMemberService>();
			if(typeof(Style).IsAssignableFromEx(type))
				return ServiceProvider.GetService<StyleMemberService>();

			if(type.ImplementsGenericInterface(typeof(IDictionary<,>)))
				return ServiceProvider.GetService<DictionaryMemberService>();
			// The list test comes before the plain collection test because IList<T> extends
			// ICollection<T>. A List<int> stops here and gets the editable collection service,
			// while a type that is only an ICollection<T>, such as HashSet<T>, falls through to
			// the read-only one.
			if(type.ImplementsGenericInterface(typeof(IList<>)))
				return ServiceProvider.GetService<CollectionMemberService>();
			if(type.ImplementsGenericInterface(typeof(ICollection<>)))
				return ServiceProvider.GetService<ReadOnlyCollectionMemberService>();

			// Non-generic interfaces are tried only after the generic ones, in the same
			// dictionary, list, collection order. For example, an ArrayList reaches the list
			// service here.
			if(typeof(IDictionary).IsAssignableFromEx(type))
				return ServiceProvider.GetService<DictionaryMemberService>();
			if(typeof(IList).IsAssignableFromEx(type))
				return ServiceProvider.GetService<CollectionMemberService>();
			if(typeof(ICollection).IsAssignableFromEx(type))
				return ServiceProvider.GetService<ReadOnlyCollectionMemberService>();

			return ServiceProvider.GetService<ObjectMemberService>();
		}
	}
}
