// Stand-in for the door screen colour server: a SignalR hub at /doorScreenColor where each
// connection joins the group of its doorScreenId. SetNewColor and each line typed here,
// "<doorScreenId> <color>", send ReceiveNewColor(color) to that door screen's group.
using Microsoft.AspNetCore.SignalR;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
builder.Services.AddSignalR();
var app = builder.Build();
app.MapHub<DoorScreenColorHub>("/doorScreenColor");
await app.StartAsync();

var hub = app.Services.GetRequiredService<IHubContext<DoorScreenColorHub>>();
string? line;
while ((line = Console.ReadLine()) != null)
{
    var parts = line.Split(' ', 2);
    if (parts.Length == 2)
        await hub.Clients.Group(parts[0]).SendAsync("ReceiveNewColor", parts[1]);
}
await app.WaitForShutdownAsync();

class DoorScreenColorHub : Hub
{
    public override async Task OnConnectedAsync()
    {
        var doorScreenId = Context.GetHttpContext()!.Request.Query["doorScreenId"].ToString();
        await Groups.AddToGroupAsync(Context.ConnectionId, doorScreenId);
        Console.WriteLine($"door screen {doorScreenId} connected");
    }

    public Task SetNewColor(string doorScreenId, string color) =>
        Clients.Group(doorScreenId).SendAsync("ReceiveNewColor", color);
}
