/*
 * The host's part: starts the app as Android would (MainApplication, which runs Setup and the app
 * start), then plays the screen from typed lines: show, set NAME VALUE, run NAME, back,
 * press positive|negative, pick N, wait MS, quit. The stand-in device prints each screen change,
 * toast, snackbar, dialog, loading dialog and started intent.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Input;
using AndroidX.AppCompat.App;
using MercenaryFinderMobile.Droid;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;

// Creating the application as Android would runs Setup and the app start before any input is read.
new MainApplication().OnCreate();
// Cast to the concrete type because the loop uses its Top and ScreenLine members.
var navigation = (MvxNavigationService)Mvx.IoCProvider.Resolve<IMvxNavigationService>();

string line;
while ((line = Console.ReadLine()) != null)
{
    // Split into at most three parts, so a value may contain spaces; for example, "set Email a b"
    // gives set, Email and "a b".
    var words = line.Trim().Split(' ', 3);
    // The top screen is read again for every line, so each command acts on whatever screen is in
    // front after the previous one.
    var screen = navigation.Top;
    // The second word names a property of the top screen; when no such property exists this is
    // null, and set or run then end in the error line.
    var property = words.Length > 1 ? screen?.GetType().GetProperty(words[1]) : null;
    try
    {
        switch (words[0])
        {
            case "show":
                Console.WriteLine(MvxNavigationService.ScreenLine(screen));
                foreach (var bound in screen?.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly) ?? new PropertyInfo[0])
                {
                    // Write-only and delegate-typed properties are skipped because there is no
                    // value to print.
                    if (!bound.CanRead || typeof(Delegate).IsAssignableFrom(bound.PropertyType))
                        continue;
                    var value = bound.GetValue(screen);
                    if (value is ICommand)
                        Console.WriteLine($"  {bound.Name} (command)");
                    else if (value is IList items)
                        for (var i = 0; i < items.Count; i++)
                            Console.WriteLine($"  {bound.Name}[{i}] {(IsMarked(items[i]) ? "(x)" : "( )")} {items[i]}");
                    else
                        Console.WriteLine($"  {bound.Name} = {value}");
                }
                break;
            // A property whose name starts with Selected takes an index into the screen's first
            // list property; for example, "set SelectedX 2" stores that list's third item.
            case "set" when words[1].StartsWith("Selected"):
                var list = screen.GetType().GetProperties().First(p => typeof(IList).IsAssignableFrom(p.PropertyType));
                property.SetValue(screen, ((IList)list.GetValue(screen))[int.Parse(words[2])]);
                break;
            case "set":
                // Other values are converted from text to the property's type, and a missing value
                // becomes the empty string.
                property.SetValue(screen, Convert.ChangeType(words.Length > 2 ? words[2] : "", property.PropertyType));
                break;
            // Async commands are awaited, so their work finishes before the next line is read.
            case "run" when property.GetValue(screen) is IMvxAsyncCommand command:
                await command.ExecuteAsync();
                break;
            case "run":
                ((ICommand)property.GetValue(screen)).Execute(null);
                break;
            case "back":
                await navigation.Close(screen);
                break;
            case "press":
                // Acts on the dialog that is showing; when none is, the line does nothing.
                AlertDialog.Showing?.Press(words[1] == "positive");
                break;
            case "pick":
                AlertDialog.Showing?.Pick(int.Parse(words[1]));
                break;
            case "wait":
                Thread.Sleep(int.Parse(words[1]));
                break;
            case "quit":
                return;
            default:
                Console.WriteLine($"unknown: {line}");
                break;
        }
    }
    catch (Exception e)
    {
        // Any failure is printed and the loop goes on; GetBaseException reaches past reflection's
        // TargetInvocationException to the underlying cause.
        Console.WriteLine($"error: {e.GetBaseException().Message}");
    }
}

// IsSelected is tried before IsChecked, so radio and checkbox items both show a mark; an item with
// neither property counts as unmarked.
static bool IsMarked(object item) =>
    item.GetType().GetProperty("IsSelected")?.GetValue(item) as bool? ?? item.GetType().GetProperty("IsChecked")?.GetValue(item) as bool? ?? false;
