// Stand-in for the first app's web backend (see README): not written yet.
var app = WebApplication.Create(args);
app.Run();
