/*
 * Android calendar contract that adds an event and checks an event id.
 */
using WelroTor.Model;

namespace WelroTor
{
    public interface ICalendarDroid
    {
        System.Threading.Tasks.Task<bool> CreateCalendar(Event evento);
        bool isOncalendar(string eventid);
       
    }
}
