/*
 * Acts as a thin asynchronous layer over an injected storage service: each method forwards its
 * arguments to one storage call and hands back that call's result. The calls cover events,
 * ratings, media, files, configuration, attendance, and generic save, fetch and delete by type.
 * The storage given to the constructor is kept for the object's lifetime and used by every call,
 * so the manager keeps no other state.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WelroTor.Model;

namespace WelroTor
{
    public class TodoItemManager
    {
        /// <summary>
        /// Set once by the constructor and never checked for null, so a null storage throws on the
        /// first call.
        /// </summary>
        IParseStorage storage;

        public TodoItemManager(IParseStorage parseStorage)
        {
            storage = parseStorage;
        }

        #region Events
        /// <summary>
        /// Get Tasks for provided user, else get all of them.
        /// </summary>
        /// <param name="hostedEventId">The user's Id for the hosted event.</param>
        public Task<List<Event>> GetTasksAsync(string hostedEventId = null)
        {
            // A null id is passed straight through, which the summary describes as fetching all
            // tasks rather than one user's.
            return storage.RefreshDataAsync(hostedEventId);
        }

        /// <summary>
        /// Save the specified item.
        /// </summary>
        /// <returns>The async.</returns>
        /// <param name="item">Item.</param>
        public Task SaveTaskAsync(Event item)
        {
            return storage.SaveTodoItemAsync(item);
        }

        /// <summary>
        /// Delete the specified item.
        /// </summary>
        /// <returns>The async.</returns>
        /// <param name="item">Item.</param>
        public Task DeleteTaskAsync(Event item)
        {
            return storage.DeleteTodoItemAsync(item);
        }

        #endregion

        #region Ratings
        public Task<List<UserToken>> GetUserToken(string token)
        {
            return storage.GetUserToken(token);
        }

        public Task<List<ItemUserRating>> GetItemUserRating(string UserId, string ItemId)
        {
            return storage.GetItemUserRating(UserId, ItemId);
        }
        public Task<string> SaveEventUserRating(ItemUserRating itemRating)
        {
            return storage.SaveEventUserRating(itemRating);
        }
        #endregion

        #region Photos
        /// <summary>
        /// The skip count and flag go to storage unchanged; paging and the meaning of the flag are
        /// decided there.
        /// </summary>
        public Task<List<Pictures>> GetPhotos(int skipped, bool resto)
        {
            return storage.GetMedia(skipped, resto);
        }
        public Task<List<Media>> GetPhotosUrl(int skipped, bool resto)
        {
            return storage.GetMediaUrl(skipped, resto);
        }
        #endregion

        #region Files
        /// <summary>
        /// As with GetTasksAsync, a null hosted event id is forwarded unchanged.
        /// </summary>
        public Task<List<File>> Getfiles(string hostedEventId = null)
        {
            return storage.Getfiles(hostedEventId);
        }
        #endregion

        #region EventItems
        public Task<EventRateCountList> GetEventRateCount(Event evento)
        {
            return storage.GetEventRateCount(evento);
        }
        /// <summary>
        /// Asks storage which users still have to rate the given item.
        /// </summary>
        public Task<List<UserToken>> GetUsersLeftForRating(string itemId)
        {
            return storage.GetUsersLeftForRating(itemId);
        }
        /// <summary>
        /// Get event configuration from the server
        /// </summary>
        /// <returns>Returns event configuration</returns>
        public Task<Dictionary<string, object>> GetConfigurationData()
        {
            return storage.GetConfigurationData();
        }
        #endregion

        #region User

        public Task<List<ItemUserRating>> GetUserRatings(string userId)
        {
            return storage.GetUserRatings(userId);
        }
        /// <summary>
        /// Save the user assist to the server
        /// </summary>
        /// <returns>Returns the string with the result</returns>
        public async Task<string> SaveAttendance(string eventId, string userId, string hostedEventId)
        {
            // Awaits the storage task and returns its string unchanged; no result handling happens
            // here.
            return await storage.SaveAttendance(eventId, userId, hostedEventId);
        }

        #endregion

        #region Refactored

        /// <summary>
        /// Generic save for any class with a parameterless constructor; the returned string comes
        /// from storage as is.
        /// </summary>
        public async Task<string> Save<T>(T obj) where T : class, new()
        {
            return await storage.Save<T>(obj);
        }

        /// <summary>
        /// By default this asks storage for at most 1000 records, with no hosted event and no
        /// filters; all three values are forwarded unchanged.
        /// </summary>
        public async Task<List<T>> GetAll<T>(int limit = 1000, string hostedEventId = null, Dictionary<string,object> filters = null)
        {
            return await storage.GetAll<T>(limit, hostedEventId, filters);
        }

        /// <summary>
        /// The boolean result is whatever storage reports for the delete.
        /// </summary>
        public async Task<bool> Delete<T>(T obj)
        {
            return await storage.Delete<T>(obj);
        }

        public async Task<List<Media>> GetPhotosByGroup(string groupId)
        {
            return await storage.GetPhotosByGroup(groupId);
        }

        public async Task<HostedEvent> GetHostedEvent(string hostedEventId)
        {
            return await storage.GetHostedEvent(hostedEventId);
        }

        public async Task<string> savePhoto(ProposedMedia obj)
        {
            return await storage.savePhoto(obj);
        }
        #endregion


    }
}
