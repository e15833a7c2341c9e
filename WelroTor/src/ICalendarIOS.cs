/*
 * iOS calendar contract with the same two members as the Android one.
 */
using System.Threading.Tasks;
using WelroTor.Model;

namespace WelroTor
{
    public interface ICalendarIOS
    {
        Task<bool> CreateCalendar(Event evento);
        bool isOncalendar(string eventid);
    }
}
