/*
 * Product record whose snake_case property names are used as they stand; cross_sell defaults to
 * true.
 */
using System.ComponentModel.DataAnnotations;

namespace Elnebex.Lib.Teemill;

public record TeemillProduct
{
    public string name { get; set; }
    public string description { get; set; }
    public string image_url { get; set; }
    public string back_image_url { get; set; }
    public string colours { get; set; }
    public string item_code { get; set; }
    public string price { get; set; }
    public bool cross_sell { get; set; } = true;
}
