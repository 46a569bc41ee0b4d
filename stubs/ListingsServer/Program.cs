// Stand-in for the app's backend server (filled in by the server issue).
var app = Microsoft.AspNetCore.Builder.WebApplication.Create(args);
app.Run();
