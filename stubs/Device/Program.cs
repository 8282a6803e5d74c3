// Stand-in for the phone: launches Dating.Droid.MainActivity with the extras given as
// `-e key value` (as `am start -e` does), then keeps the app running until standard input ends.
using System;
using Android.Content;
using Dating.Droid;

var context = new Context();
var intent = new Intent(context, typeof(MainActivity));
for (var i = 0; i + 2 < args.Length; i += 3)
{
    if (args[i] != "-e")
        throw new ArgumentException($"expected -e, got {args[i]}");
    intent.PutExtra(args[i + 1], args[i + 2]);
}
context.StartActivity(intent);
Console.In.ReadToEnd();
