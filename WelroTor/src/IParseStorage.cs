/*
 * Asynchronous remote storage contract the app uses for events, ratings, attendance, media, files
 * and hosted events. A few calls are scoped by a hosted event id. Three generic members, GetAll,
 * Delete and Save, work on any model type.
 */
using System;
using System.Collections.Generic;
using WelroTor.Model;
using System.Threading.Tasks;

namespace WelroTor
{
    public interface IParseStorage
    {
        Task<Dictionary<string, object>> GetConfigurationData();
        Task<List<Event>> RefreshDataAsync(string hostedEventId);
        Task SaveTodoItemAsync(Event item);
        Task DeleteTodoItemAsync(Event id);
        Task<List<UserToken>> GetUserToken(string Token);
        Task<List<ItemUserRating>> GetItemUserRating(string UserId, string ItemId);
        Task<string> SaveEventUserRating(ItemUserRating itemRating);
        /// <summary>
        /// Both media queries take a count of records to skip plus a boolean flag.
        /// </summary>
        Task<List<Pictures>> GetMedia(int skipped, bool resto);
        Task<List<Media>> GetMediaUrl(int skipped, bool resto);
        Task<List<File>> Getfiles(string hostedEventId);
        Task<EventRateCountList> GetEventRateCount(Event evento);
        Task<List<UserToken>> GetUsersLeftForRating(string itemId);
        Task<List<ItemUserRating>> GetUserRatings(string token);
        Task<string> SaveAttendance(string eventId, string userId, string hostedEventId);
        /// <summary>
        /// Called with no arguments, GetAll uses a limit of 1000 and leaves hostedEventId and
        /// filters null.
        /// </summary>
        Task<List<T>> GetAll<T>(int limit = 1000, string hostedEventId = null, Dictionary<string, object> filters = null);
        Task<HostedEvent> GetHostedEvent(string hostedEventId);
        Task<bool> Delete<T>(T obj);
        /// <summary>
        /// Save alone constrains T to a reference type with a public parameterless constructor, and
        /// it returns a string.
        /// </summary>
        Task<String> Save<T>(T obj) where T : class, new();
        Task<List<Media>> GetPhotosByGroup(string groupId);
        Task<string> savePhoto(ProposedMedia obj);
    }
}
