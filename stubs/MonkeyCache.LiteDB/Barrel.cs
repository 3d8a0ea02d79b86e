// Stand-in for package MonkeyCache.LiteDB: a Barrel kept in a LiteDB file, entries stored as JSON.
using System;
using System.IO;
using LiteDB;
using Newtonsoft.Json;

namespace MonkeyCache.LiteDB
{
    /// <summary>
    /// The barrel of the application. Its database is the file "ApplicationId.db" in BasePath;
    /// ApplicationId must be set before Current is first read.
    /// </summary>
    public class Barrel : IBarrel
    {
        private const string COLLECTION = "barrel";
        private const string CONTENTS = "contents";
        private const string ETAG = "etag";
        private const string EXPIRATION = "expiration";

        private static readonly object currentLock = new object();
        private static Barrel current;

        private static readonly JsonSerializerSettings jsonSettings = new JsonSerializerSettings
        {
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor
        };

        private readonly LiteDatabase database;
        private readonly ILiteCollection<BsonDocument> collection;

        public static string ApplicationId { get; set; }

        /// <summary>
        /// Folder of the database file; defaults to the user's local application data folder.
        /// </summary>
        public static string BasePath { get; set; }

        /// <summary>
        /// The barrel on the file named by BasePath and ApplicationId; a new one is opened when either
        /// changed since the last read.
        /// </summary>
        public static IBarrel Current
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ApplicationId))
                    throw new InvalidOperationException("Barrel.ApplicationId must be set before Barrel.Current is used");

                var folder = BasePath;
                if (string.IsNullOrWhiteSpace(folder))
                    folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);

                var path = Path.Combine(folder, ApplicationId + ".db");

                lock (currentLock)
                {
                    if (current == null || current.FilePath != path)
                    {
                        current?.database.Dispose();
                        Directory.CreateDirectory(folder);
                        current = new Barrel(path);
                    }

                    return current;
                }
            }
        }

        private Barrel(string path)
        {
            FilePath = path;
            database = new LiteDatabase(new ConnectionString { Filename = path, Connection = ConnectionType.Direct });
            collection = database.GetCollection(COLLECTION);
        }

        private string FilePath { get; }

        public void Add<T>(string key, T data, TimeSpan expireIn, string eTag = null)
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));

            // TimeSpan.MaxValue (and any span past the calendar's end) means never expires.
            var now = DateTime.UtcNow;
            var expiration = expireIn.Ticks >= DateTime.MaxValue.Ticks - now.Ticks
                ? DateTime.MaxValue.Ticks
                : now.Ticks + expireIn.Ticks;

            var document = new BsonDocument
            {
                ["_id"] = key,
                [CONTENTS] = JsonConvert.SerializeObject(data, jsonSettings),
                [ETAG] = eTag,
                [EXPIRATION] = expiration
            };

            collection.Upsert(document);
        }

        public T Get<T>(string key)
        {
            var contents = FindLive(key)?[CONTENTS];
            if (contents == null || !contents.IsString)
                return default(T);

            return JsonConvert.DeserializeObject<T>(contents.AsString, jsonSettings);
        }

        public bool Exists(string key)
            => FindLive(key) != null;

        public void Empty(params string[] key)
        {
            foreach (var k in key ?? new string[0])
            {
                if (k != null)
                    collection.Delete(k);
            }
        }

        public void EmptyExpired()
        {
            collection.DeleteMany(Query.LT(EXPIRATION, DateTime.UtcNow.Ticks));
        }

        public void EmptyAll()
        {
            collection.DeleteAll();
        }

        private BsonDocument FindLive(string key)
        {
            if (key == null)
                return null;

            var document = collection.FindById(key);
            if (document == null || document[EXPIRATION].AsInt64 < DateTime.UtcNow.Ticks)
                return null;

            return document;
        }
    }
}
