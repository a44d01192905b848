/*
 * Builds a Text2Image request from the command-line prompt and takes it through Validate, default
 * resolution, pricing, the free tier and Trim, printing each step. With a second argument naming
 * an image file, it also builds an Image2Image request from that file and prints its trimmed size
 * and cost.
 */
using Elnebex.Lib.Patterns;
using Microsoft.AspNetCore.Http;

if (args.Length is < 1 or > 2)
{
    Console.WriteLine("usage: dotnet run --project example -- \"<prompt>\" [image file]");
    return 1;
}

// The path is made absolute before the working directory changes, because a relative path would
// otherwise resolve against the program's base directory.
var imagePath = args.Length > 1 ? Path.GetFullPath(args[1]) : null;
// data/diffusion.json is read relative to the working directory, as in a deployed host.
Directory.SetCurrentDirectory(AppContext.BaseDirectory);

var request = new Text2Image { prompt = args[0] };
request.Validate();
ModelMetadataCollection.TryGetModelMetadata(ModelMetadataCollection.Models.generic, request.model, out var metadata);
request.SetDefaultResolution(metadata);
Console.WriteLine(request);
Console.WriteLine($"cost: {request.ComputeCost()} credits");
// SetFree changes the request, for example lowering steps and clearing upscale, so the Trim output
// below shows the free-tier values.
Console.WriteLine($"free: {request.SetFree()}");
foreach (var (name, value) in request.Trim())
{
    Console.WriteLine($"  {name} = {value}");
}

if (imagePath != null)
{
    using var stream = File.OpenRead(imagePath);
    var image2Image = new Image2Image
    {
        prompt = args[0],
        init_image = new FormFile(stream, 0, stream.Length, "init_image", Path.GetFileName(imagePath)),
    };
    image2Image.Validate();
    var size = image2Image.Trim();
    Console.WriteLine($"Image2Image: {size["width"]}x{size["height"]}, cost: {image2Image.ComputeCost()} credits");
}

return 0;
