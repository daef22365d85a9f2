// Part of the server stand-in: the church API. Events with their time slots, and the members'
// registrations, kept in memory and counted in the slots.
using System.Text.Json.Nodes;

namespace MimeTor.Server;

static class ChurchApi
{
    sealed record Registration(int ServiceId, JsonObject Slot, int NameId, int Participants);

    public static void Map(WebApplication app, Data data)
    {
        var registrations = new List<Registration>();
        var gate = new object();

        app.MapGet("/api/events/{id:int}", (int id) =>
        {
            lock (gate)
            {
                var item = data.Events.FirstOrDefault(e => (int)e["BtEventId"] == id);
                return item == null ? Results.NotFound() : Results.Text(item.ToJsonString(), "application/json");
            }
        });

        app.MapGet("/api/registrations/account/{nameId:int}", (int nameId) =>
        {
            lock (gate)
            {
                var rows = new JsonArray();
                foreach (var registration in registrations.Where(r => r.NameId == nameId))
                {
                    var row = (JsonObject)registration.Slot.DeepClone();
                    row["ServiceId"] = registration.ServiceId;
                    row["Participants"] = registration.Participants;
                    row["NameId"] = registration.NameId;
                    row["RegStatus"] = 0;
                    rows.Add(row);
                }
                return Results.Text(rows.ToJsonString(), "application/json");
            }
        });

        // Answers success as plain text, and a refusal as a JSON string.
        app.MapPost("/api/registrations/{slotId:int}/{nameId:int}/{participants:int}", (int slotId, int nameId, int participants) =>
        {
            lock (gate)
            {
                var (item, slot) = Find(data, slotId);
                if (slot == null || participants < 1)
                    return Results.NotFound();
                if (registrations.Any(r => r.NameId == nameId && (int)r.Slot["BtEventId"] == (int)item["BtEventId"]))
                    return Results.Text("\"already registered\"", "application/json");
                if ((int)slot["Capacity"] - (int)slot["RegistrationTotal"] < participants)
                    return Results.Text("\"too full\"", "application/json");
                slot["RegistrationTotal"] = (int)slot["RegistrationTotal"] + participants;
                registrations.Add(new Registration((int)item["ServiceId"], slot, nameId, participants));
                return Results.Text("success");
            }
        });

        app.MapDelete("/api/registrations/{slotId:int}/{nameId:int}", (int slotId, int nameId) =>
        {
            lock (gate)
            {
                var registration = registrations.FirstOrDefault(r => r.NameId == nameId && (int)r.Slot["TimeSlotId"] == slotId);
                if (registration == null)
                    return Results.NotFound();
                registrations.Remove(registration);
                registration.Slot["RegistrationTotal"] = (int)registration.Slot["RegistrationTotal"] - registration.Participants;
                return Results.Ok();
            }
        });
    }

    static (JsonNode item, JsonObject slot) Find(Data data, int slotId)
    {
        foreach (var item in data.Events)
            foreach (var slot in item["TimeSlots"].AsArray())
                if ((int)slot["TimeSlotId"] == slotId)
                    return (item, (JsonObject)slot);
        return (null, null);
    }
}
