/*
 * Pools plain class instances: the constructor pre-creates initial_count items, get_object pops
 * one or makes a new T when the stack is empty, and return_object pushes an item back unless it is
 * null or already pooled. A lock object guards the stack in the get, return and count methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool<T> where T : class, new()
{
    Stack<T> m_pool;
    readonly object m_pool_lock;

    public ObjectPool(int initial_capacity, int initial_count)
    {
        m_pool_lock = new object();
        
        m_pool = new Stack<T>(initial_capacity);

        for (int i = 0; i < initial_count; i++)
        {
            m_pool.Push(new T());
        }
    }

    public T get_object()
    {
        lock (m_pool_lock)
        {
            if (m_pool.Count == 0)
            {
                Debug.Log("pool empty, creating new item...");
                return new T();
            }
            T retVal = m_pool.Pop();
            return retVal;
        }
    }

    public void return_object(T item)
    {
        if (item == null)
        {
            Debug.LogWarning("cannot return null object to pool");
            return;
        }
        lock (m_pool_lock)
        {
            if (!m_pool.Contains(item))
            {
                m_pool.Push(item);
            }
            else
            {
                Debug.LogWarning("pool already contains item " + item);
            }
        }
    }

    public int get_count()
    {
        lock (m_pool_lock)
        {
            return m_pool.Count;
        }
    }

    public void dispose_all_objects()
    {
        // Disposes each pooled item only when T implements IDisposable; the items stay in the
        // stack, so get_count is unchanged afterwards.
        if (typeof(IDisposable).IsAssignableFrom(typeof(T)))
        {
            foreach (T obj in m_pool)
            {
                (obj as IDisposable).Dispose();
            }
        }
    }


}
