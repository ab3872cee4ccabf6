// Stand-in for the Charger v2 unit, a device that can't be had here. It answers ChargerInterface's
// serial protocol from a JSON state file: a command word ended by '\r' in, one JSON line out.
// Usage: ChargerDevice <device end of the serial link> <state file>
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

string statePath = args[1];
JsonObject state = JsonNode.Parse(File.ReadAllText(statePath)).AsObject();

// Each reply holds the state's values under these names.
string Reply(params string[] names) =>
    new JsonObject(names.Select(name => new KeyValuePair<string, JsonNode>(name, state[name]?.DeepClone()))).ToJsonString();

using SerialPort port = new SerialPort(args[0], 115200, Parity.None, 8, StopBits.One) { NewLine = "\n" };
port.Open();
Console.WriteLine($"Charger stand-in listening on {args[0]}");

while (true)
{
    // A command word, then for setprofileN a space and the port's profile as JSON.
    string[] command = port.ReadTo("\r").Split(' ', 2);
    switch (command[0])
    {
        case "ident":
            port.WriteLine(Reply("Ident"));
            break;
        case "info":
            port.WriteLine(Reply("SerialNumber", "FWVersion", "CoreModelNum", "DaughterModelNum"));
            break;
        case "status":
            port.WriteLine(Reply("Port1ma", "Port1led", "Port2ma", "Port2led", "Port3ma", "Port3led", "Port4ma", "Port4led"));
            break;
        case "getprofiles":
            port.WriteLine(Reply("Profile1", "Profile2", "Profile3", "Profile4",
                "Description1", "Description2", "Description3", "Description4", "Type1", "Type2", "Type3", "Type4"));
            break;
        case "setprofile1":
        case "setprofile2":
        case "setprofile3":
        case "setprofile4":
            string n = command[0].Substring("setprofile".Length);
            JsonObject profile = JsonNode.Parse(command[1]).AsObject();
            state["Profile" + n] = profile["Profile"]?.DeepClone();
            state["Description" + n] = profile["Desc"]?.DeepClone();
            state["Type" + n] = profile["Type"]?.DeepClone();
            port.WriteLine(Reply("Profile" + n, "Description" + n, "Type" + n));
            break;
        case "save":
            File.WriteAllText(statePath, state.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
            break;
    }
}
