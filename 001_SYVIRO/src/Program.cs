/*
 * Configures and starts the web application. It sets ru-RU as the default culture and registers
 * the PostgreSQL context, Identity with custom stores and the cookie login paths. MVC is added
 * with a global filter that requires an authenticated user. Before serving any request, it applies
 * pending migrations and creates a first administrator inside its own scope. Then it builds the
 * middleware pipeline, where order matters: static files are served ahead of routing and
 * authorization, so they need no login.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Unicode;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Localization;
using Microsoft.AspNetCore.Mvc.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.WebEncoders;
using MvlHelper;
using SYVIRO;
using SYVIRO.Data.Utilities;
using SYVIRO.Models;
using SYVIRO.Services;

// Код разбирает числа с десятичной запятой
var culture = new CultureInfo("ru-RU");
// Default thread cultures apply ru-RU to every thread that has not set its own culture, including
// helpers that format with CurrentCulture.
CultureInfo.DefaultThreadCurrentCulture = culture;
CultureInfo.DefaultThreadCurrentUICulture = culture;

var builder = WebApplication.CreateBuilder(args);
var connectionString = builder.Configuration.GetConnectionString("DefaultConnection");
MVLContext.ConnectionString = connectionString;
SiteSettings.Defaults = builder.Configuration.GetSection("SiteSettings");

builder.Services.AddDbContext<MVLContext>(options => options.UseNpgsql(connectionString));
builder.Services.AddIdentity<ApplicationUser, ApplicationRole>(options =>
    {
        // New accounts are not subject to lockout after failed sign-ins.
        options.Lockout.AllowedForNewUsers = false;
        // Two accounts may not share an email address, so CreateAsync fails on a duplicate.
        options.User.RequireUniqueEmail = true;
    })
    .AddUserStore<ApplicationUserStore>()
    .AddRoleStore<ApplicationRoleStore>()
    .AddDefaultTokenProviders();
builder.Services.ConfigureApplicationCookie(options =>
{
    // Both unauthenticated and forbidden requests end up on the login page.
    options.LoginPath = "/Account/Login";
    options.AccessDeniedPath = "/Account/Login";
});
builder.Services.AddMemoryCache();
builder.Services.AddHttpContextAccessor();
builder.Services.AddScoped<IViewRenderService, ViewRenderService>();
builder.Services.AddSingleton<IEmailSender, EmailSender>();
builder.Services.AddControllersWithViews(options =>
{
    // Анонимно доступны только действия с [AllowAnonymous]
    options.Filters.Add(new AuthorizeFilter(new AuthorizationPolicyBuilder().RequireAuthenticatedUser().Build()));
    // Keeps the Async suffix in action names, so a method named LoginAsync is routed as LoginAsync
    // rather than Login.
    options.SuppressAsyncSuffixInActionNames = false;
    // Inserted at index 0 so this provider is asked before the built-in ones, because the first
    // provider that returns a binder wins.
    options.ModelBinderProviders.Insert(0, new SYVIRO.Data.Binders.FloatModelBinderProvider());
}).AddJsonOptions(options => options.JsonSerializerOptions.Encoder = JavaScriptEncoder.Create(UnicodeRanges.All));
// Кириллица в страницах без замены на коды символов
builder.Services.Configure<WebEncoderOptions>(options => options.TextEncoderSettings = new TextEncoderSettings(UnicodeRanges.All));

var app = builder.Build();

using (var scope = app.Services.CreateScope())
{
    var db = scope.ServiceProvider.GetRequiredService<MVLContext>();
    // The schema must be current before CreateFirstAdministrator queries the users table.
    db.Database.Migrate();
    await CreateFirstAdministrator(scope.ServiceProvider, app.Configuration.GetSection("Administrator"));
}

if (!app.Environment.IsDevelopment())
{
    // Outside development, unhandled exceptions re-execute the /Home/Error action.
    app.UseExceptionHandler("/Home/Error");
}
// Requests use ru-RU unless a request culture provider picks another.
app.UseRequestLocalization(new RequestLocalizationOptions { DefaultRequestCulture = new RequestCulture(culture) });
app.UseStaticFiles();
var nodeModules = Path.Combine(app.Environment.ContentRootPath, "node_modules");
// The node_modules folder is optional. When it is present, its files are served under /lib, so
// node_modules/jquery/dist/jquery.js becomes /lib/jquery/dist/jquery.js.
if (Directory.Exists(nodeModules))
{
    app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(nodeModules), RequestPath = "/lib" });
}
app.UseRouting();
// Authentication must run before authorization so that the user is known when the global filter
// checks it.
app.UseAuthentication();
app.UseAuthorization();
app.MapControllerRoute("default", "{controller=Home}/{action=Index}/{id?}");

app.Run();

// Первый администратор берётся из настроек, пока в базе нет ни одного пользователя
static async System.Threading.Tasks.Task CreateFirstAdministrator(IServiceProvider services, IConfigurationSection settings)
{
    var userManager = services.GetRequiredService<UserManager<ApplicationUser>>();
    // Returns at once if any user exists or no UserName is configured, so later starts leave the
    // database alone.
    if (userManager.Users.Any() || string.IsNullOrEmpty(settings["UserName"]))
    {
        return;
    }
    var admin = new ApplicationUser
    {
        UserName = settings["UserName"],
        Email = settings["Email"],
        Name = settings["Name"],
        LastName = settings["LastName"],
        DcId = GuideHelper.Dc.IA
    };
    // CreateAsync applies the password and unique-email rules. A failure stops startup with every
    // error description joined by "; ".
    var result = await userManager.CreateAsync(admin, settings["Password"]);
    if (!result.Succeeded)
    {
        throw new InvalidOperationException(string.Join("; ", result.Errors.Select(x => x.Description)));
    }
    // The role is assigned only after the user was created successfully.
    await userManager.AddToRoleAsync(admin, "Admin");
}

public partial class Program
{
}
