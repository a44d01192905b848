/*
 * Product response record in which price and colours come back as keyed dictionaries.
 */
using System.ComponentModel.DataAnnotations;

namespace Elnebex.Lib.Teemill;

public record TeemillProductResponse
{
    public long id { get; set; }
    public string url { get; set; }
    public string name { get; set; }
    public string image { get; set; }
    public Dictionary<string, decimal> price { get; set; }
    public Dictionary<string, string> colours { get; set; }
}
