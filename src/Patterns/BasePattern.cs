/*
 * Empty common base class for the request pattern types.
 */
using System.Net.Http.Json;
using System.ComponentModel.DataAnnotations;

namespace Elnebex.Lib.Patterns;


public class BasePattern
{
}
