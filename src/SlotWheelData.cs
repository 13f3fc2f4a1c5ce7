/*
 * Plain container for wheel data, held as a list of lists of strings.
 */
using System.Collections.Generic;

public class SlotWheelData
{
    public List<List<string>> wheelData { get; set; }
}
