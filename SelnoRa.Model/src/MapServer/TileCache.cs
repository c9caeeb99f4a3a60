using System;
using System.Collections.Generic;

namespace SelnoRa.Model.MapServer
{
    /// <summary>
    /// Memory cache of decoded tiles with least-recently-used eviction, over a byte-level secondary
    /// cache, plus a limit on outstanding tile downloads.
    /// </summary>
    public class TileCache<BitmapT>
        where BitmapT : class
    {
        /// <summary>
        /// Event signals that this TileCache has received a new tile bitmap
        /// </summary>
        public event EventHandler NewTileEvent;

        private ISecondaryCache _secondaryCache;

        private Dictionary<long, BitmapT> _cache = new Dictionary<long, BitmapT>();
        /// <summary>
        /// Order of use: front is the oldest and is evicted first.
        /// </summary>
        private LinkedList<long> _queue = new LinkedList<long>();
        /// <summary>
        /// Tiles being downloaded, with the time each request was granted, used for the timeout.
        /// </summary>
        private Dictionary<long, DateTime> _requests = new Dictionary<long, DateTime>();
        private readonly TimeSpan _requestTimeout = new TimeSpan(0, 0, 10);
        private readonly int _maxConcurrentRequests = 4;
        private readonly int _maxItems;
        private readonly object _syncRoot = new object();
        private readonly WebMapServer<BitmapT>.ConvertBytes _byteConverter;

        public TileCache(int cacheSize, ISecondaryCache secondaryCache, WebMapServer<BitmapT>.ConvertBytes byteConverter)
        {
            _maxItems = cacheSize;
            _byteConverter = byteConverter;
            if (secondaryCache == null)
                _secondaryCache = new DummySecondaryCache();
            else _secondaryCache = secondaryCache;
        }

        /// <summary>
        /// Returns non-null bitmap if already in memory cache
        /// Returns null if not in cache
        /// Sets requestAdded to false if bitmap could not be found in cache and
        /// max concurrent requests reached or request already exists
        /// requestAdded is treated as an out parameter
        /// </summary>
        /// <param name="tilePos"></param>
        /// <param name="requestAdded"></param>
        /// <returns></returns>
        public BitmapT FindTile(TilePos tilePos, out bool requestAdded)
        {
            BitmapT bitmap = default(BitmapT);
            requestAdded = false;

            lock (_syncRoot)
            {
                // The hash is the key for all three collections, so two positions with the same
                // hash share one entry.
                long tileHash = tilePos.Hash;

                if (_cache.TryGetValue(tileHash, out bitmap))
                {
                    // found in cache, place it at end of queue (last one removed when cache is full)
                    _queue.Remove(tileHash);
                    _queue.AddLast(tileHash);
                }
                else
                {
                    // Try secondary cache

                    byte[] bytes = _secondaryCache.FindTile(tilePos);
                    // A secondary-cache hit is decoded and kept in memory without being written
                    // back to the secondary cache.
                    if (bytes != null)
                    {
                        // tile found in secondary cache
                        bitmap = AddTile(tilePos, bytes, false);
                    }
                    else if (_requests.ContainsKey(tileHash))
                    {
                        // already requested, see if new request is required

                        if ((DateTime.Now - _requests[tileHash]) > _requestTimeout)
                        {
                            // timeout occurred so allow another request for this tile
                            _requests[tileHash] = DateTime.Now;
                            // A request older than the timeout is taken to be lost, so the caller
                            // may ask again.
                            requestAdded = true;
                        }
                    }
                    else if (_requests.Count < _maxConcurrentRequests)
                    {
                        // not already requested
                        // request limit not reached so allow request

                        _requests.Add(tileHash, DateTime.Now);
                        requestAdded = true;
                    }
                    else
                    {
                        // With all slots taken, one timed-out request gives up its slot; breaking
                        // right after the change keeps the enumeration valid.
                        foreach (KeyValuePair<long, DateTime> request in _requests)
                        {
                            if ((DateTime.Now - request.Value) > _requestTimeout)
                            {
                                _requests.Remove(request.Key);
                                _requests.Add(tileHash, DateTime.Now);
                                requestAdded = true;
                                break;
                            }
                        }
                    }
                }
            }
            return bitmap;
        }

        public void ClearPrimary()
        {
            lock (_syncRoot)
            {
                _requests.Clear();
                _queue.Clear();
                _cache.Clear();
            }
        }

        // Maintenance program
        public void ClearSecondary()
        {
            lock (_syncRoot)
            {
                if (_secondaryCache != null)
                    _secondaryCache.Clear();
            }
        }

        public void CancelRequest(TilePos tilePos)
        {
            lock (_syncRoot)
            {
                _requests.Remove(tilePos.Hash);
            }
        }

        public void AddTile(TilePos tilePos, byte[] tileBytes)
        {
            // The event fires outside the lock, so handlers may call back into the cache.
            AddTile(tilePos, tileBytes, true);

            // fire newtile event
            if (NewTileEvent != null)
            {
                NewTileEvent(this, new EventArgs());
            }
        }

        private BitmapT AddTile(TilePos tilePos, byte[] tileBytes, bool addToSecondaryCache)
        {
            // Decoding runs before the lock so other callers are not blocked by it.
            BitmapT bitmap = _byteConverter(tileBytes);

            lock (_syncRoot)
            {
                if (addToSecondaryCache)
                    _secondaryCache.AddTile(tilePos, tileBytes);


                long tileHash = tilePos.Hash;

                // An arriving tile always ends its pending request, even if it was already cached.
                _requests.Remove(tileHash);

                // A duplicate tile keeps the existing bitmap, while the returned bitmap is the
                // newly decoded one.
                if (!_cache.ContainsKey(tileHash))
                {
                    _cache.Add(tileHash, bitmap);
                    _queue.AddLast(tileHash);

                    // cache wraparound - retire the oldest ones
                    if (_queue.Count > _maxItems)
                    {
                        long removeHash = _queue.First.Value;
                        BitmapT bitmapToRemove;
                        if (_cache.TryGetValue(removeHash, out bitmapToRemove))
                        {
                            // Dispose of native resources associated with this bitmap
                            IDisposable disposable = bitmapToRemove as IDisposable;
                            // Evicted bitmaps are disposed, so callers must not keep using a
                            // bitmap after it may have left the cache.
                            if (disposable != null)
                                disposable.Dispose();
                            _cache.Remove(removeHash);
                        }
                        _queue.RemoveFirst();
                    }

                }
            }
            return bitmap;
        }
    }
}
