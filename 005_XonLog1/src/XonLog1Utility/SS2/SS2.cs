/*
 * Wraps the native SS2API.dll for devices found by serial strings, and reads their settings and
 * recorded data. Device is a lazily created singleton that keeps the native list of serials from
 * ScanDevice. Every per-device call turns an id into a pointer into that list through
 * GetDevCharPtr, so ScanDevice has to run first. A zero result from a native call becomes an
 * IOException, except in IsConnect. Metadata comes back as a native array wrapped in MetaDataArray
 * and released with FreeData. Records are read with GetSensorDataInit, then repeated GetSensorData
 * calls, then GetSensorDataEnd.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.IO;

namespace Lanvalor.SS2_Win.Utility.SS2
{
    internal class SS2
    {
        /// <summary>
        /// Converts between Unix seconds and UTC DateTime; the private constructor means it is used
        /// only through its static methods.
        /// </summary>
        private class UTC
        {
            private static readonly DateTime unix_epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            private UTC()
            {

            }

            /// <summary>
            /// For example, 86400 gives 1970-01-02 00:00 UTC; the value is signed, so negative
            /// seconds land before the epoch.
            /// </summary>
            public static DateTime ToDateTime(Int64 time)
            {
                return unix_epoch.AddSeconds(time);
            }

            /// <summary>
            /// Both outputs come from one UtcNow reading, so they describe the same instant: whole
            /// seconds since the epoch (the cast drops the fraction) plus the millisecond part, 0
            /// to 999.
            /// </summary>
            public static void Now(ref uint unix_time, ref UInt16 ms)
            {
                var now = DateTime.UtcNow;
                unix_time = (uint)now.Subtract(unix_epoch).TotalSeconds;
                ms = (UInt16)now.Millisecond;
            }
        }

        /// <summary>
        /// With Pack=1 there is no padding, so the fields take 4 + 1 = 5 bytes; the struct is
        /// passed by value to ss2_set_rec_conf.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct RecConf
        {
            public UInt32 sampling_ratio;
            /// <summary>
            /// Stored as a byte rather than a bool, because bool marshals as a 4-byte value by
            /// default and would change the one-byte layout.
            /// </summary>
            byte mg_en;
            public bool mag_enable
            {
                get { return (mg_en != 0); }
                set { mg_en = value ? (byte)1 : (byte)0; }
            }
        }

        /// <summary>
        /// Packed to 8 + 4 + 4 + 1 = 17 bytes per entry; pointer steps in MetaDataEnum and
        /// MetaDataArray move by this size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct MetaData
        {
            /// <summary>
            /// Unix seconds written by the native side and exposed only through date.
            /// </summary>
            Int64 time;
            public UInt32 delay;
            public UInt32 rec_cnt;
            byte mg_en;

            public DateTime date
            {
                // Reads the seconds as UTC, then converts them to this machine's local time zone.
                get { return UTC.ToDateTime(time).ToLocalTime(); }
            }

            public double freq
            {
                get
                {
                    // For example, delay 10 gives 100; delay 0 gives positive infinity, because
                    // this is double division and does not throw.
                    return 1000d / delay;
                }
            }

            public bool mag_enabled
            {
                get { return (mg_en != 0); }
            }
        }

        /// <summary>
        /// Walks count MetaData entries from a native pointer; Current is meaningful only after
        /// MoveNext has returned true.
        /// </summary>
        public class MetaDataEnum : IEnumerator
        {
            unsafe MetaData* m_top;
            uint m_cnt;
            /// <summary>
            /// Starts at -1 so the first MoveNext lands on entry 0; Int64 holds -1 and also
            /// compares cleanly against the uint count.
            /// </summary>
            Int64 m_pos = -1;
            public unsafe MetaDataEnum(MetaData* ptr, uint count)
            {
                m_top = ptr;
                m_cnt = count;
            }
            public bool MoveNext()
            {
                // With count 3, calls move to 0, 1 and 2, and the fourth returns false; with count
                // 0 the first call returns false.
                if (m_pos + 1 < m_cnt)
                {
                    m_pos++;
                    return true;
                }
                return false;
            }
            public void Reset()
            {
                m_pos = -1;
            }
            object IEnumerator.Current
            {
                get { return Current; }
            }

            public unsafe MetaData Current
            {
                get {
                    // Pointer arithmetic advances by whole MetaData entries, so position 2 reads
                    // 34 bytes past the top.
                    var t = m_top + m_pos;
                    return *t;
                }
            }
        }

        /// <summary>
        /// A view over a native MetaData array that never frees it; the memory stays owned until
        /// Device.FreeData passes Top() to ss2_free. Callers keep indexes below Count().
        /// </summary>
        public class MetaDataArray : IEnumerable
        {
            
            uint m_cnt = 0;
            unsafe MetaData* m_ptr = null;
            public unsafe MetaDataArray(MetaData* ptr,uint count)
            {
                m_ptr = ptr;
                m_cnt = count;
            }
            public unsafe MetaDataEnum GetEnumerator()
            {
                return new MetaDataEnum(m_ptr, m_cnt);
            }
            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            public unsafe MetaData this[int index]
            {
                get { return m_ptr[index]; }
            }
            public uint Count()
            {
                return m_cnt;
            }

            public unsafe MetaData *Top()
            {
                return m_ptr;
            }
        }

        /// <summary>
        /// Packed to eight floats (32 bytes), a UInt16 and a byte, 35 bytes in total, and filled in
        /// place by ss2_get_rec_data.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SensorData
        {
            public float acc_x;
            public float acc_y;
            public float acc_z;
            public float rot_x;
            public float rot_y;
            public float rot_z;
            public float deg;  //!< 電子方位磁石(for compass)
            public float prs;  //!< 気圧計(for barometer)
            public UInt16 mag_cnt;//!<地磁気カウンタ(for magnet sensor)
            /// <summary>
            /// Byte for the same layout reason as the flags in RecConf.
            /// </summary>
            byte mag_sw_byte;  //!<磁石スイッチ(for magnet sensor)
            public bool mag_sw
            {
                get{return (mag_sw_byte != 0);}
            }
        }

        /// <summary>
        /// One process-wide instance, created on the first GetInstance call, owns the native serial
        /// list and forwards each per-device call to SS2API.
        /// </summary>
        public class Device
        {
            static Device m_ins;

            uint m_dev_cnt;
            unsafe char* m_dev_lst = null;



            unsafe private Device()
            {
                
            }

            /// <summary>
            /// Releases the native serial list when the singleton is collected.
            /// </summary>
            unsafe ~Device()
            {
                SS2API.ss2_free(m_dev_lst);
            }

            public static Device GetInstance()
            {

                if (m_ins == null)
                {
                    m_ins = new Device();
                }
                return m_ins;
            }

            /// <summary>
            /// The list is one block of 21-char slots, so id 2 starts 42 chars (84 bytes) in. Any
            /// id at or above the count throws, including every id before the first scan, when the
            /// count is 0.
            /// </summary>
            public unsafe char* GetDevCharPtr(uint id)
            {
                if (id >= m_dev_cnt)
                    throw new NullReferenceException();
                return m_dev_lst + (id * 21);
            }

            public unsafe string GetDeviceSN(uint id)
            {
                var p = GetDevCharPtr(id);
                // Reads the slot up to its terminating null; on Windows Auto means UTF-16, which
                // matches the char pointer.
                return Marshal.PtrToStringAuto((IntPtr)p);
            }

            /// <summary>
            /// Frees the previous list first so rescans don't leak; ids always refer to the latest
            /// scan, so an id kept from before a rescan may name another device.
            /// </summary>
            public unsafe uint ScanDevice()
            {
                if (m_dev_lst != null)
                    SS2API.ss2_free(m_dev_lst);

                char* d = null;
                // The native call writes the new block's address through &d and returns how many
                // serials it holds.
                m_dev_cnt = SS2API.ss2_get_dev_list(&d);
                m_dev_lst = d;

                return m_dev_cnt;
            }
            public uint GetDevCount()
            {
                return m_dev_cnt;
            }

            public unsafe void Indicate(uint id)
            {
                if (SS2API.ss2_indicate(GetDevCharPtr(id)) == 0)
                {
                    throw new IOException();
                }
            }

            public unsafe void EraseRec(uint id)
            {
                if (SS2API.ss2_set_erase_rec(GetDevCharPtr(id)) == 0)
                {
                    throw new IOException();
                }
            }

            public unsafe void SetTime(uint id)
            {
                uint ut = 0;
                UInt16 ms = 0;
                // Current UTC seconds and milliseconds; the uint seconds widen to the UInt64
                // parameter.
                UTC.Now(ref ut, ref ms);
                if (SS2API.ss2_set_time(GetDevCharPtr(id), ut, ms) == 0)
                {
                    throw new IOException();
                }
            }

            public unsafe void SetRecConfig(uint id,RecConf conf)
            {
                if (SS2API.ss2_set_rec_conf(GetDevCharPtr(id), conf) == 0)
                {
                    throw new IOException();
                }
            }

            public unsafe RecConf GetRecConfig(uint id)
            {
                RecConf conf = new RecConf();
                if (SS2API.ss2_get_rec_conf(GetDevCharPtr(id), ref conf) == 0)
                {
                    throw new IOException();
                }
                return conf;
            }

            /// <summary>
            /// Opens a read session for recording meta_no (0 to 255) and wraps the native handle;
            /// it should be closed with GetSensorDataEnd.
            /// </summary>
            public unsafe SS2_CON GetSensorDataInit(uint id, byte meta_no)
            {
                void* f = SS2API.ss2_get_rec_data_init(GetDevCharPtr(id), meta_no);
                if (f == null)
                    throw new IOException();

                return new SS2_CON(f);
            }

            public unsafe SensorData GetSensorData(SS2_CON con)
            {
                SensorData sensorData = new SensorData();
                // Each call fills one record from the session handle; a zero result raises
                // IOException.
                if (SS2API.ss2_get_rec_data(con.getDev(), ref sensorData) == 0)
                    throw new IOException();
                return sensorData;
            }

            public unsafe void GetSensorDataEnd(SS2_CON con)
            {
                // Closes the native session that GetSensorDataInit opened.
                SS2API.ss2_con_close(con.getDev());
            }

            /// <summary>
            /// The native side allocates the array and writes its address into meta; a negative
            /// result is an error, and otherwise it is the entry count.
            /// </summary>
            public unsafe MetaDataArray GetMetaData(uint id)
            {
                MetaData* meta = null;
                var n = SS2API.ss2_get_meta_info(GetDevCharPtr(id), &meta);
                if (n < 0)
                    throw new IOException();
                else
                    return new MetaDataArray(meta, (uint)n);
            }

            /// <summary>
            /// A null argument is ignored; otherwise the array's top pointer goes back to the
            /// native allocator.
            /// </summary>
            public static unsafe void FreeData(MetaDataArray m)
            {
                if(m != null)
                    SS2API.ss2_free(m.Top());
            }

            public unsafe bool IsConnect(uint id)
            {
                // Unlike the other wrappers, a zero result here means false rather than an
                // exception.
                if (SS2API.ss2_ping(GetDevCharPtr(id)) == 0)
                    return false;

                return true;
            }

            /// <summary>
            /// Holds the opaque native handle for one read session.
            /// </summary>
            unsafe public class SS2_CON
            {
                void* dev;

                public SS2_CON(void* handle)
                {
                    dev = handle;
                }

                public void* getDev()
                {
                    return dev;
                }
            }

            /// <summary>
            /// Cdecl imports; each serial pointer points into Device's scanned list, and byte
            /// results are zero on failure.
            /// </summary>
            class SS2API
            {
                [DllImport("SS2API.dll", CallingConvention = CallingConvention.Cdecl)]
                public static extern unsafe uint ss2_get_dev_list(char** serial);

                [DllImport("SS2API.dll", CallingConvention = CallingConvention.Cdecl)]
                public static extern unsafe void ss2_free(void *ptr);

                [DllImport("SS2API.dll", CallingConvention = CallingConvention.Cdecl)]
                public static extern unsafe byte ss2_indicate(char* serial);

                [DllImport("SS2API.dll", CallingConvention = CallingConvention.Cdecl)]
                public static extern unsafe byte ss2_set_erase_rec(char* serial);

                [DllImport("SS2API.dll", CallingConvention = CallingConvention.Cdecl)]
                public static extern unsafe byte ss2_set_time(char* serial, UInt64 time, UInt16 ms);

                [DllImport("SS2API.dll", CallingConvention = CallingConvention.Cdecl)]
                public static extern unsafe byte ss2_set_rec_conf(char* serial, RecConf conf);

                [DllImport("SS2API.dll", CallingConvention = CallingConvention.Cdecl)]
                public static extern unsafe byte ss2_get_rec_conf(char* serial, ref RecConf conf);

                [DllImport("SS2API.dll", CallingConvention = CallingConvention.Cdecl)]
                public static extern unsafe int ss2_get_meta_info(char* serial,MetaData** meta_ary);


                [DllImport("SS2API.dll", CallingConvention = CallingConvention.Cdecl)]
                public static extern unsafe void* ss2_get_rec_data_init(char* serial, byte meta_no);

                [DllImport("SS2API.dll", CallingConvention = CallingConvention.Cdecl)]
                public static extern unsafe byte ss2_get_rec_data(void* dev, ref SensorData data);

                [DllImport("SS2API.dll", CallingConvention = CallingConvention.Cdecl)]
                public static extern unsafe byte ss2_ping(char* serial);

                [DllImport("SS2API.dll", CallingConvention = CallingConvention.Cdecl)]
                public static extern unsafe void ss2_con_close(void *dev);
            }
        }
    }
}
