/*
 * Paging state for basic-data windows; with All set, rows start at 1 and previous/next are
 * disabled.
 */
namespace JalneTix.Wpf.Core.Presentation;
using System;
using JalneTix.Wpf.Core.Models;
public sealed record BasicDataPage(int Index,int Size,int Total,int Count,bool All=false){
 /// <summary>
 /// Ceiling division: Total 45 with Size 20 gives 3 pages, and index 2 holding 5 rows shows 41–45.
 /// </summary>
 public int Pages=>Total==0?0:(Total-1)/Size+1;
 public int First=>Count==0?0:All?1:Index*Size+1;
 public int Last=>Count==0?0:Math.Min(Total,First+Count-1);
 public bool CanPrevious=>!All&&Pages>0&&Index>0;
 public bool CanNext=>!All&&Index+1<Pages;
 public string Range=>$"{First:N0}–{Last:N0} of {Total:N0}";
 public int Clamp(int requestedIndex)=>Math.Clamp(requestedIndex,0,Math.Max(0,Pages-1));
}
public sealed record BrowserPartWrite(FlightBrowserPart Part,int Version,bool Split,ScheduleSplitDto Request);
