/*
 * Prints each property change as command-line arguments are assigned to TheValue in turn.
 */
#:project ../src/PELNORIO.csproj
using System;
using PELNORIO;

MyData data = new MyData();
data.PropertyChanged += (sender, e) =>
{
    Console.WriteLine(e.PropertyName + ": " + data.TheValue);
};

foreach (string argument in args)
{
    data.TheValue = argument;
}
