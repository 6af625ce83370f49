/*
 * Lays out aircraft events in a Gantt row: bars, hit testing, colours, status text and labels. Bar
 * geometry is shared by Hit and Labels.
 */
namespace JalneTix.Wpf.Core.Presentation;
using JalneTix.Wpf.Core.Formatting;
using JalneTix.Wpf.Core.Models;
public record EventLabel(long EventId, string Text, ChartRect Bounds);
public static class AircraftEventLayout
{
    public static readonly string[] Categories = { "MAINTENANCE", "AOG", "STORAGE", "RESERVE", "NOTE" };
    /// <summary>
    /// Bars sit 29 units below the row top, at least 1 unit wide, 15 tall when blocking and 9
    /// otherwise.
    /// </summary>
    public static ChartRect Bar(AircraftEvent item,DateTime origin,double scale,double top)
    {var start=GanttLayout.TimeToX(item.StartUtc,origin,scale);var end=GanttLayout.TimeToX(item.EndUtc,origin,scale);return new ChartRect(start,top+29,Math.Max(1,end-start),item.Blocking?15:9);}
    /// <summary>
    /// Where bars overlap, the last matching event in the list wins.
    /// </summary>
    public static AircraftEvent? Hit(ChartRow row,double x,double y,DateTime origin,double scale)=>row.Row.Events.LastOrDefault(e=>Bar(e,origin,scale,row.Top).Contains(x,y));
    /// <summary>
    /// A custom colour is used only if it is '#' plus six hex digits; otherwise the category
    /// decides, and unknown categories share the NOTE colour.
    /// </summary>
    public static string Colour(AircraftEvent item)=>item.Colour is {Length:7} c&&c[0]=='#'&&c.Skip(1).All(Uri.IsHexDigit)?c:item.Category switch{"MAINTENANCE"=>"#E91E63","AOG"=>"#D32F2F","STORAGE"=>"#8E2430","RESERVE"=>"#FB8C00",_=>"#FBC02D"};
    public static string Status(AircraftEvent item,string tail)=>$"{item.Code}/{tail} {item.Station} {AviationDate.FlightDate(item.StartUtc)} {AviationDate.Time(item.StartUtc)}Z {AviationDate.FlightDate(item.EndUtc)} {AviationDate.Time(item.EndUtc)}Z | {item.Description}";
    public static string Notes(GanttRow row)=>string.Join("\n",row.Events.Where(e=>e.Category=="NOTE").Select(e=>Status(e,row.Tail)));
    /// <summary>
    /// Each event tries left, right and centred spots in its on-screen lane; for lane 100–200 and
    /// text width 40 these are 102, 158 and 130. The first spot that fits the row and overlaps no
    /// flight label, earlier event label or flight bar is kept; otherwise the event gets no label.
    /// </summary>
    public static List<EventLabel> Labels(ChartRow row,DateTime origin,double scale,double width,IReadOnlyList<FlightLabel> flightLabels,Func<string,double> measure,double height=16){var output=new List<EventLabel>();foreach(var e in row.Row.Events.OrderBy(e=>e.StartUtc).ThenBy(e=>e.Id)){var bar=Bar(e,origin,scale,row.Top);var text=e.Code+"/"+row.Row.Tail;var laneLeft=Math.Max(0,bar.X);var laneRight=Math.Min(width,bar.Right);var textWidth=measure(text);var lefts=new[]{laneLeft+2,laneRight-textWidth-2,(laneLeft+laneRight-textWidth)/2}.Distinct();foreach(var left in lefts){var bounds=new ChartRect(left,row.Top+29,textWidth,height);if(bounds.X>=laneLeft&&bounds.Right<=laneRight&&bounds.Bottom<=row.Top+GanttLayout.RowHeight&&!flightLabels.Any(l=>l.Bounds.Intersects(bounds))&&!output.Any(l=>l.Bounds.Intersects(bounds))&&!row.Row.Flights.Any(f=>GanttLayout.Bar(f,origin,scale,row.FlightTop(f.Id)).Intersects(bounds))){output.Add(new(e.Id,text,bounds));break;}}}return output;}
}
