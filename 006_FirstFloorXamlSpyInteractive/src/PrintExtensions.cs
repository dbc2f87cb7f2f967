using System;
using System.Collections.Generic;
using System.Linq;

namespace FirstFloor.XamlSpy.Interactive
{
    /// <summary>
    /// Provides extensions for printing of objects.
    /// </summary>
    public static class PrintExtensions
    {
        /// <summary>
        /// Print collection.
        /// </summary>
        /// <typeparam name="T">Object type.</typeparam>
        /// <param name="collection">Collection.</param>
        /// <param name="collectionName">Collection name.</param>
        /// <param name="printInfo">Object printing.</param>
        private static void Print<T>(this IEnumerable<T> collection, string collectionName, Action<T, int> printInfo)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }

            // The collection is enumerated twice, once to test for items and once to print them.
            if (collection.Any())
            {
                int index = 0;
                foreach (T item in collection)
                {
                    // The index is incremented before printing, so numbering starts at 1 and ends
                    // equal to the item count, e.g. three items print 1 to 3 and index is 3.
                    Console.Write("{0,3}. ", ++index);
                    printInfo(item, index);
                }

                // A page may hold fewer items than exist remotely; the total is shown only when it
                // exceeds what was printed, e.g. "20 objects out of 57".
                var page = collection as IReadOnlyCollectionPage<T>;
                if (page != null && page.TotalCount > index)
                {
                    // The plural "s" is added only for more than one item, so a single item reads
                    // "1 object".
                    Console.WriteLine("{0} {1}{2} out of {3}", index, collectionName, index > 1 ? "s" : string.Empty, page.TotalCount);
                }
                else
                {
                    Console.WriteLine("{0} {1}{2}", index, collectionName, index > 1 ? "s" : string.Empty);
                }
            }
            else
            {
                Console.WriteLine("No {0}.", collectionName);
            }
        }

        /// <summary>
        /// Prints collection assuming objects <see cref="Object.ToString()"/> method returns useful information.
        /// </summary>
        /// <typeparam name="T">Object type.</typeparam>
        /// <param name="collection">Collection.</param>
        public static void Print<T>(this IEnumerable<T> collection)
        {
            Print(collection, "object", (s, i) => Console.WriteLine(s == null ? "-" : s.ToString()));
        }

        /// <summary>
        /// Prints collection of remote tree objects.
        /// </summary>
        /// <param name="collection">Collection.</param>
        public static void PrintIndented(this IReadOnlyCollectionPage<IRemoteTreeObject> collection)
        {
            Print(collection, "object", (o, i) => o.PrintInfo());
        }

        /// <summary>
        /// Prints base type definitions.
        /// </summary>
        /// <param name="typeDef">Type definition.</param>
        public static void Print(this TypeDefinition typeDef)
        {
            if (typeDef == null)
            {
                throw new ArgumentNullException("typeDef");
            }

            // The chain is reversed so the most basic type prints first and the given type last,
            // numbered in that order.
            Print(typeDef.GetBaseTypeDefinitionsAndSelf().Reverse(), "element", (o, i) => o.PrintInfo());
        }

        /// <summary>
        /// Prints remote tree object indented by its depth in the tree.
        /// </summary>
        /// <param name="treeObject">Remote tree object.</param>
        public static void PrintInfo(this IRemoteTreeObject treeObject)
        {
            Console.WriteLine("{0}{1}", new string(' ', 2 * treeObject.Depth), treeObject);
        }

        /// <summary>
        /// Prints type definition.
        /// </summary>
        /// <param name="typeDef">Type definition.</param>
        public static void PrintInfo(this TypeDefinition typeDef)
        {
            Console.WriteLine(typeDef);
        }
    }
}
