// Stand-in for Microsoft.Web.Administration.ConfigurationElementCollectionBase<T> (IIS
// configuration API): a list of configuration elements kept as child elements of one XML element.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// A collection of configuration elements, each one a child element of the collection's XML element.
    /// </summary>
    public abstract class ConfigurationElementCollectionBase<T> : IEnumerable<T> where T : class
    {
        private readonly XElement _parent;
        private readonly string _strElementName;

        internal ConfigurationElementCollectionBase(XElement parent, string strElementName)
        {
            _parent = parent;
            _strElementName = strElementName;
        }

        /// <summary>The XML element holding the items.</summary>
        internal XElement Parent
        {
            get { return _parent; }
        }

        /// <summary>Number of items.</summary>
        public int Count
        {
            get { return _parent.Elements(_strElementName).Count(); }
        }

        /// <summary>The item at the index.</summary>
        public T this[int index]
        {
            get
            {
                XElement e = _parent.Elements(_strElementName).ElementAtOrDefault(index);
                if (e == null)
                    throw new ArgumentOutOfRangeException("index");
                return Wrap(e);
            }
        }

        /// <summary>Wraps one XML element as an item.</summary>
        internal abstract T Wrap(XElement element);

        /// <summary>The XML element behind an item.</summary>
        internal abstract XElement Unwrap(T item);

        /// <summary>The item whose key attribute matches, or null.</summary>
        internal T Find(string strKeyAttribute, string strKey)
        {
            XElement e = _parent.FindByAttribute(_strElementName, strKeyAttribute, strKey);
            return e == null ? null : Wrap(e);
        }

        /// <summary>Appends a new item; an item with the same key is refused, as IIS refuses it.</summary>
        internal XElement AddElement(string strKeyAttribute, string strKey)
        {
            if (String.IsNullOrEmpty(strKey))
                throw new ArgumentNullException(strKeyAttribute);
            if (_parent.FindByAttribute(_strElementName, strKeyAttribute, strKey) != null)
                throw new InvalidOperationException(String.Format(
                    "Cannot add duplicate collection entry of type '{0}' with unique key attribute '{1}' set to '{2}'.",
                    _strElementName, strKeyAttribute, strKey));
            XElement e = new XElement(_strElementName, new XAttribute(strKeyAttribute, strKey));
            _parent.Add(e);
            return e;
        }

        /// <summary>
        /// Removes an item of this collection (matched by its XML element, so a wrapper obtained from
        /// another lookup of the same collection is accepted).
        /// </summary>
        public void Remove(T element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            XElement e = Unwrap(element);
            if (e.Parent != _parent)
                throw new ArgumentException("The element does not belong to this collection.", "element");
            e.Remove();
        }

        public IEnumerator<T> GetEnumerator()
        {
            // A snapshot, so items can be removed while enumerating.
            foreach (XElement e in _parent.Elements(_strElementName).ToList())
                yield return Wrap(e);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
