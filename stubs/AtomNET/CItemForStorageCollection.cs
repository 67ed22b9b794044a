// Stand-in for the host program's AtomNET library, which can't be had: the collection of the
// pictures attached to the current spectrum, with only what the control and the example host use.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace AtomNET
{
    /// <summary>
    /// One stored picture: the picture file's bytes as stored (PNG, JPEG or BMP) and its properties.
    /// </summary>
    public class CItemForStorage
    {
        public byte[] Data;
        public string Name;
        public string Group;
        public string Source;
        public DateTime Date;
        public string Description;
    }

    /// <summary>
    /// An unmanaged struct that the host hands on as a pointer; it reaches its items through a
    /// GCHandle, since a struct behind a pointer holds no managed object.
    /// </summary>
    public struct CItemForStorageCollection
    {
        private IntPtr m_hItems;

        public static unsafe CItemForStorageCollection* Create(List<CItemForStorage> items)
        {
            CItemForStorageCollection* collection = (CItemForStorageCollection*)Marshal.AllocHGlobal(sizeof(CItemForStorageCollection));
            collection->m_hItems = GCHandle.ToIntPtr(GCHandle.Alloc(items));
            return collection;
        }

        public static unsafe void Free(CItemForStorageCollection* collection)
        {
            GCHandle.FromIntPtr(collection->m_hItems).Free();
            Marshal.FreeHGlobal((IntPtr)collection);
        }

        private List<CItemForStorage> Items
        {
            get { return (List<CItemForStorage>)GCHandle.FromIntPtr(m_hItems).Target; }
        }

        public uint Size()
        {
            return (uint)Items.Count;
        }

        public CItemForStorage Item(int index)
        {
            return Items[index];
        }
    }
}
