/*
 * Maps model classes onto Parse Server REST calls by reflection. The class name comes from
 * ParseClassAttribute or the type name. Field names come from ParsePropertyAttribute, JsonProperty
 * or the property name, and any property named id becomes objectId. Every request goes through
 * Send, so callers only check for null. Query builds reads with a where filter, limit, skip and
 * order, and Save picks POST or PUT by whether the object already has an id. RefreshDataAsync also
 * replaces the local SQLite table of events with what it downloads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WelroTor.Model;

namespace WelroTor
{
    /// <summary>
    /// The backend storage over Parse Server's REST API. A failed request gives null (an empty
    /// configuration for GetConfigurationData, false for Delete).
    /// </summary>
    public class ParseStorage : IParseStorage
    {
        HttpClient client;

        public ParseStorage()
        {
            // The base address ends in a slash, so a relative path such as classes/Event resolves
            // to .../parse/classes/Event. The two Parse headers set here go with every request
            // this client sends.
            client = new HttpClient { BaseAddress = new Uri(Constants.ApplicationURL) };
            client.DefaultRequestHeaders.Add("X-Parse-Application-Id", Constants.ApplicationId);
            client.DefaultRequestHeaders.Add("X-Parse-REST-API-Key", Constants.RestKey);
        }

        #region Mapping
        /// <summary>
        /// A model with no ParseClassAttribute, such as Event, is stored in the Parse class named
        /// after the type, "Event".
        /// </summary>
        static string ClassName(Type type) => type.GetCustomAttribute<ParseClassAttribute>()?.Name ?? type.Name;

        /// <summary>
        /// A name of id in any casing counts, so Event.ID and Comment.Id both map to objectId.
        /// </summary>
        static bool IsId(PropertyInfo property) => property.Name.Equals("id", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// The key rule comes first, then ParseProperty, then JsonProperty, then the plain name;
        /// Message.CreatedOn thus maps to createdAt.
        /// </summary>
        static string FieldName(PropertyInfo property) =>
            IsId(property) ? "objectId" :
            property.GetCustomAttribute<ParsePropertyAttribute>()?.Name ?? property.GetCustomAttribute<JsonPropertyAttribute>()?.PropertyName ?? property.Name;

        /// <summary>
        /// T must have a public property of that name, or FieldName gets null and throws.
        /// </summary>
        static string FieldName<T>(string propertyName) => FieldName(typeof(T).GetProperty(propertyName));

        /// <summary>
        /// Creates T through its parameterless constructor and fills each writable property from
        /// its mapped field. Missing or null fields, and values that fail to convert, leave the
        /// property at its default.
        /// </summary>
        static T FromParse<T>(JObject row)
        {
            T item = Activator.CreateInstance<T>();
            foreach (var property in typeof(T).GetProperties().Where(p => p.CanWrite))
            {
                JToken value = row[FieldName(property)];
                // Parse wraps dates, files and pointers in objects. The inner iso, url or objectId
                // replaces the wrapper, so a Date becomes its ISO text and a pointer becomes the
                // target's id.
                if (value is JObject pointer)
                    value = pointer["iso"] ?? pointer["url"] ?? pointer["objectId"];
                if (value == null || value.Type == JTokenType.Null)
                    continue;
                try
                {
                    // Dates arrive as strings because Send turns off Json.NET date parsing.
                    // RoundtripKind reads a trailing Z as UTC, and ToLocalTime then gives device
                    // time.
                    property.SetValue(item, property.PropertyType == typeof(DateTime)
                        ? DateTime.Parse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind).ToLocalTime()
                        : value.ToObject(property.PropertyType));
                }
                catch (Exception)
                {
                    // A field of another type than the model's stays default.
                }
            }
            return item;
        }

        /// <summary>
        /// Builds the POST or PUT body. The key is left out because it goes in the URL, nulls are
        /// skipped, and createdAt is skipped because Parse sets it itself.
        /// </summary>
        static JObject ToParse(object obj)
        {
            var row = new JObject();
            foreach (var property in obj.GetType().GetProperties().Where(p => !IsId(p)))
            {
                object value = property.GetValue(obj);
                string name = FieldName(property);
                if (value == null || name == "createdAt")
                    continue;
                // A DateTime becomes a Parse Date in UTC with milliseconds, the form FromParse
                // reads back. ToUniversalTime treats an Unspecified DateTime as local time.
                row[name] = value is DateTime date
                    ? new JObject { ["__type"] = "Date", ["iso"] = date.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture) }
                    : JToken.FromObject(value);
            }
            return row;
        }

        /// <summary>
        /// Null when the type has no id property or its value is null; Save treats that as a new
        /// object.
        /// </summary>
        static string IdOf(object obj) => (string)obj.GetType().GetProperties().FirstOrDefault(IsId)?.GetValue(obj);
        #endregion

        #region Requests
        /// <summary>
        /// A non-success status and any exception, including a body that is not a JSON object, both
        /// give null. Dates are kept as raw text for FromParse and GetConfigurationData.
        /// </summary>
        async Task<JObject> Send(HttpMethod method, string path, HttpContent content = null)
        {
            try
            {
                var response = await client.SendAsync(new HttpRequestMessage(method, path) { Content = content });
                if (!response.IsSuccessStatusCode)
                    return null;
                return JsonConvert.DeserializeObject<JObject>(await response.Content.ReadAsStringAsync(),
                    new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
            }
            catch (Exception)
            {
                return null;
            }
        }

        static StringContent Json(JObject body) => new StringContent(body.ToString(), Encoding.UTF8, "application/json");

        /// <summary>
        /// Example: a where of HostedEventId "x" with order "Date" gives
        /// classes/Event?limit=1000&amp;skip=0&amp;where=%7B%22HostedEventId%22%3A%22x%22%7D&amp;order=Date.
        /// Rows past the limit are not fetched. A failed request gives null, and no match gives an
        /// empty list.
        /// </summary>
        async Task<List<T>> Query<T>(Dictionary<string, object> where = null, int limit = 1000, int skip = 0, string order = null)
        {
            string path = $"classes/{ClassName(typeof(T))}?limit={limit}&skip={skip}";
            if (where != null && where.Count > 0)
                path += "&where=" + Uri.EscapeDataString(JsonConvert.SerializeObject(where));
            if (order != null)
                path += "&order=" + order;
            var result = await Send(HttpMethod.Get, path);
            return result?["results"]?.Select(row => FromParse<T>((JObject)row)).ToList();
        }

        /// <summary>
        /// A null or empty id returns null without sending any request.
        /// </summary>
        async Task<T> GetById<T>(string id) where T : class
        {
            if (string.IsNullOrEmpty(id))
                return null;
            var result = await Send(HttpMethod.Get, $"classes/{ClassName(typeof(T))}/{Uri.EscapeDataString(id)}");
            return result == null ? null : FromParse<T>(result);
        }

        /// <summary>
        /// The filters are copied, so the caller's dictionary is not changed. A null hostedEventId
        /// adds no condition, so rows of every hosted event match.
        /// </summary>
        Dictionary<string, object> ByHostedEvent<T>(string hostedEventId, Dictionary<string, object> filters = null)
        {
            var where = filters == null ? new Dictionary<string, object>() : new Dictionary<string, object>(filters);
            if (hostedEventId != null)
                where[FieldName<T>("HostedEventId")] = hostedEventId;
            return where;
        }
        #endregion

        public async Task<Dictionary<string, object>> GetConfigurationData()
        {
            var values = new Dictionary<string, object>();
            var result = await Send(HttpMethod.Get, "config");
            // A missing or failed config gives an empty dictionary.
            foreach (var param in (result?["params"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
            {
                // A Date param keeps its iso text. An integer is stored as int, because Json.NET
                // holds it as long; other plain values keep their CLR value, and arrays or objects
                // stay JTokens.
                JToken value = param.Value is JObject date ? date["iso"] : param.Value;
                values[param.Name] = value.Type == JTokenType.Integer ? (int)value : (value as JValue)?.Value ?? value;
            }
            return values;
        }

        /// <summary>
        /// Rows come ordered by Date. The local table is wiped and refilled only after a successful
        /// download, so a failure keeps the last offline copy and returns null.
        /// </summary>
        public async Task<List<Event>> RefreshDataAsync(string hostedEventId)
        {
            var events = await Query<Event>(ByHostedEvent<Event>(hostedEventId), order: "Date");
            if (events != null)
            {
                EventDatabase.DeleteAll<Event>();
                events.ForEach(EventDatabase.Save);
            }
            return events;
        }

        public async Task SaveTodoItemAsync(Event item)
        {
            await Save(item);
        }

        public async Task DeleteTodoItemAsync(Event item)
        {
            await Delete(item);
        }

        public Task<List<UserToken>> GetUserToken(string token)
        {
            return Query<UserToken>(new Dictionary<string, object> { { FieldName<UserToken>("Token"), token } });
        }

        public Task<List<ItemUserRating>> GetItemUserRating(string userId, string itemId)
        {
            return Query<ItemUserRating>(new Dictionary<string, object> { { "UserID", userId }, { "ItemId", itemId } });
        }

        public Task<string> SaveEventUserRating(ItemUserRating itemRating)
        {
            return Save(itemRating);
        }

        /// <summary>
        /// With resto false, the page of 15 rows after skipped is fetched; for example, skipped 30
        /// gives rows 31 to 45. With resto true, up to 1000 remaining rows are fetched.
        /// </summary>
        public Task<List<Pictures>> GetMedia(int skipped, bool resto)
        {
            return Query<Pictures>(limit: resto ? 1000 : 15, skip: skipped);
        }

        public Task<List<Media>> GetMediaUrl(int skipped, bool resto)
        {
            return Query<Media>(limit: resto ? 1000 : 15, skip: skipped);
        }

        public Task<List<File>> Getfiles(string hostedEventId)
        {
            return Query<File>(ByHostedEvent<File>(hostedEventId));
        }

        /// <summary>
        /// Counts only ratings above 0, so a declined -1 is left out, and only from users of the
        /// item's hosted event. Every rate from 1 to 5 gets an entry, even at zero. Example:
        /// ratings 5, 5, 3 and -1 with 10 users give counts 0,0,1,0,2, TotalRates 3 and TotalUsers
        /// 10.
        /// </summary>
        public async Task<EventRateCountList> GetEventRateCount(Event evento)
        {
            var users = await Query<UserToken>(ByHostedEvent<UserToken>(evento.HostedEventId));
            var ratings = await Query<ItemUserRating>(new Dictionary<string, object> { { "ItemId", evento.ID } });
            if (users == null || ratings == null)
                return null;
            var rated = ratings.Where(r => r.Rate > 0 && users.Exists(u => u.ID == r.UserID)).ToList();
            return new EventRateCountList
            {
                Rates = Enumerable.Range(1, 5).Select(rate => new RateCount { Rate = rate, Count = rated.Count(r => r.Rate == rate) }).ToList(),
                TotalRates = new RateTotals { TotalRates = rated.Count, TotalUsers = users.Count }
            };
        }

        /// <summary>
        /// Any rating row marks a user as done, including a declined -1. The result is null if the
        /// item, its ratings or the users cannot be read.
        /// </summary>
        public async Task<List<UserToken>> GetUsersLeftForRating(string itemId)
        {
            var evento = await GetById<Event>(itemId);
            var ratings = await Query<ItemUserRating>(new Dictionary<string, object> { { "ItemId", itemId } });
            var users = evento == null ? null : await Query<UserToken>(ByHostedEvent<UserToken>(evento.HostedEventId));
            return ratings == null ? null : users?.Where(u => !ratings.Exists(r => r.UserID == u.ID)).ToList();
        }

        public Task<List<ItemUserRating>> GetUserRatings(string userId)
        {
            return Query<ItemUserRating>(new Dictionary<string, object> { { "UserID", userId } });
        }

        /// <summary>
        /// Attendance has no Id here, so each call posts a new row, and registering twice stores
        /// two rows.
        /// </summary>
        public Task<string> SaveAttendance(string eventId, string userId, string hostedEventId)
        {
            return Save(new Attendance { TodoItemId = eventId, UserId = userId, HostedEventId = hostedEventId, AttendanceDate = DateTime.Now });
        }

        public async Task<List<T>> GetAll<T>(int limit = 1000, string hostedEventId = null, Dictionary<string, object> filters = null)
        {
            return await Query<T>(ByHostedEvent<T>(hostedEventId, filters), limit);
        }

        public Task<HostedEvent> GetHostedEvent(string hostedEventId)
        {
            return GetById<HostedEvent>(hostedEventId);
        }

        /// <summary>
        /// Any failure, including an object Parse cannot find, gives false.
        /// </summary>
        public async Task<bool> Delete<T>(T obj)
        {
            return await Send(HttpMethod.Delete, $"classes/{ClassName(obj.GetType())}/{IdOf(obj)}") != null;
        }

        /// <summary>
        /// Without an id, POST creates the row and the new objectId is returned; with an id, PUT
        /// updates it and the same id comes back. Null means failure. The new id is only returned
        /// and not written into obj.
        /// </summary>
        public async Task<string> Save<T>(T obj) where T : class, new()
        {
            string id = IdOf(obj);
            string path = $"classes/{ClassName(obj.GetType())}";
            if (string.IsNullOrEmpty(id))
                return (string)(await Send(HttpMethod.Post, path, Json(ToParse(obj))))?["objectId"];
            return await Send(HttpMethod.Put, $"{path}/{id}", Json(ToParse(obj))) == null ? null : id;
        }

        public Task<List<Media>> GetPhotosByGroup(string groupId)
        {
            return Query<Media>(new Dictionary<string, object> { { FieldName<Media>("Group"), groupId } });
        }

        /// <summary>
        /// First uploads the bytes, then creates a ProposedMedia row that refers to the stored file
        /// by the name Parse returns. A failed upload stops before the row is created, but if the
        /// row fails, the uploaded file stays.
        /// </summary>
        public async Task<string> savePhoto(ProposedMedia obj)
        {
            var file = await Send(HttpMethod.Post, "files/" + Uri.EscapeDataString(obj.FileName),
                new ByteArrayContent(obj.Media) { Headers = { { "Content-Type", "application/octet-stream" } } });
            if (file == null)
                return null;
            // Only these three values are copied, so obj's bytes and file name do not go into the
            // row; Media then gets the File reference.
            var row = ToParse(new ProposedMedia { UserId = obj.UserId, Type = obj.Type, HostedEventId = obj.HostedEventId });
            row["Media"] = new JObject { ["__type"] = "File", ["name"] = file["name"] };
            return (string)(await Send(HttpMethod.Post, "classes/ProposedMedia", Json(row)))?["objectId"];
        }
    }
}
