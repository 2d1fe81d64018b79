/*
 * Provides LINQ helpers that flatten a tree into one sequence, each node listed before its
 * descendants in depth-first order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RFID.Service.Interface.USB
{
	internal static class LinqExtensionMethods
	{
		public static IEnumerable<T> Return<T>(T element)
		{
			yield return element;
		}

		public static IEnumerable<T> StartWith<T>(this IEnumerable<T> list, T element)
		{
			return Return(element).Concat(list);
		}

		public static IEnumerable<TEntity> Flatten<TEntity>(this TEntity element, Func<TEntity, IEnumerable<TEntity>> childSelector)
		{
			// A null child list ends that branch; otherwise childSelector runs twice for the node.
			return childSelector(element) == null
					   ? new List<TEntity>() { element }
					   : childSelector(element).SelectMany(child => child.Flatten(childSelector)).StartWith(element);
		}
	}
}
