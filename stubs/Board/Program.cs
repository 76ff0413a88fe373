// Stand-in for the RaceBoard, the four-row LED board that RaceBoard Manager drives over a serial
// port. It is not the board's firmware: it opens the port named on its command line, answers each
// line as the board does, and prints each command and what the board would now show.
using System;
using System.IO.Ports;
using System.Linq;

var port = new SerialPort(args.Length > 0 ? args[0] : "COM1", 115200, Parity.None, 8, StopBits.One);
port.Handshake = Handshake.None;
port.NewLine = "\n";
port.Open();
Console.WriteLine($"RaceBoard stand-in on {port.PortName}");

string rows = "";
int brightness = 100;
bool rotated = false;

while (true)
{
    string line = port.ReadLine().TrimEnd('\r');
    string reply;
    if (line == "CONF@VERSION")
        reply = "PITBOARD@1.0";
    else if (line == "CONF@CLEAR_DATA")
    {
        rows = "";
        reply = "OK";
    }
    else if (line == "CONF@GET_DATA")
        reply = rows;
    else if (line == "CONF@GET_BRT")
        reply = brightness.ToString();
    else if (line.StartsWith("CONF@BRT_") && int.TryParse(line.Substring(9), out int n))
    {
        brightness = n;
        reply = "OK";
    }
    else if (line == "CONF@DISP_ROTATE")
    {
        rotated = !rotated;
        reply = "OK";
    }
    else if (IsLayout(line))
    {
        rows = line;
        reply = "OK";
    }
    else
        reply = "KO";

    port.WriteLine(reply);
    Console.WriteLine($"> {line}");
    Console.WriteLine($"< {reply}");
    Show();
}

// A layout is up to four rows split by '$', each TYPE@VALUE with options after a second '@'.
static bool IsLayout(string line)
{
    var parts = line.Split('$');
    return parts.Length <= 4 && parts.All(row =>
    {
        var fields = row.Split('@');
        return fields.Length >= 2 && fields.Length <= 3 && new[] { "TXT", "FLG", "IMG" }.Contains(fields[0]);
    });
}

void Show()
{
    Console.WriteLine($"  brightness {brightness}%{(rotated ? ", rotated" : "")}");
    var shown = rows.Split('$');
    for (int i = 0; i < 4; i++)
    {
        var fields = i < shown.Length ? shown[i].Split('@') : new string[0];
        Console.WriteLine(fields.Length < 2 || fields[1] == " "
            ? $"  row {i}: -"
            : $"  row {i}: {fields[0]} \"{fields[1]}\"{(fields.Length > 2 ? " (" + fields[2] + ")" : "")}");
    }
}
