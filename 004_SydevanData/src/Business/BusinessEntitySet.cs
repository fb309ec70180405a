/*
 * Wraps a HashSet of entities as an ICollection bound to an owning entity, which is set once at
 * construction. Membership follows the entities' equality, so adding an item that is already
 * present changes nothing, and enumeration order is not guaranteed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sydevan.Data.Business
{
  public class BusinessEntitySet<T> : ICollection<T> where T : BusinessEntity
  {
    private HashSet<T> m_Entities;

    public BusinessEntity Owner { get; private set; }

    public BusinessEntitySet(BusinessEntity owner)
    {
      Owner = owner;
      m_Entities = new HashSet<T>();
    }

    public int Count
    {
      get { return m_Entities.Count; }
    }

    public bool IsReadOnly
    {
      get { return false; }
    }

    /// <summary>
    /// The bool from HashSet.Add is discarded, so a duplicate add is silent.
    /// </summary>
    public void Add(T item)
    {
      m_Entities.Add(item);
    }

    public void Clear()
    {
      m_Entities.Clear();
    }

    public bool Contains(T item)
    {
      return m_Entities.Contains(item);
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
      m_Entities.CopyTo(array, arrayIndex);
    }

    public IEnumerator<T> GetEnumerator()
    {
      return m_Entities.GetEnumerator();
    }

    public bool Remove(T item)
    {
      return m_Entities.Remove(item);
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return m_Entities.GetEnumerator();
    }
  }
}
