// Stand-in for the UPS: an SNMPv3 agent on UDP 127.0.0.1:161 serving the OIDs of UpsMonitor.Oid.cs
// from a JSON state file that it re-reads when it changes. Run: node --openssl-legacy-provider agent.js [state.json]
const fs = require("fs");
const path = require("path");
const snmp = require("net-snmp");

const stateFile = process.argv[2] || path.join(__dirname, "state.json");
const T = snmp.ObjectType, rw = snmp.MaxAccess["read-write"], ro = snmp.MaxAccess["read-only"];
const ups = "1.3.6.1.4.1.23892.22.";
const scalars = {
    sysContact: ["1.3.6.1.2.1.1.4", T.OctetString], sysName: ["1.3.6.1.2.1.1.5", T.OctetString],
    sysLocation: ["1.3.6.1.2.1.1.6", T.OctetString], upsInput: [ups + "3.1", T.Integer],
    upsChargeLevel: [ups + "3.2", T.Integer], upsLoadLevel: [ups + "3.3", T.Integer],
    upsOutputStatus: [ups + "3.4", T.Integer], upsAmbTemperature: [ups + "3.6", T.Integer],
    upsShutdownDelay: [ups + "3.8", T.TimeTicks], upsBattlemodeLease: [ups + "3.9", T.TimeTicks],
    upsImmediateShutdownCmd: [ups + "2.6", T.Integer], upsDelayedShutdownCmd: [ups + "2.7", T.Integer],
    upsExtendedShutdownCmd: [ups + "2.8", T.Integer]
};

const agent = snmp.createAgent({ address: "127.0.0.1", port: 161 }, (error) => {
    if (error) console.error(error.message);
    if (error && error.syscall == "bind") process.exit(1);
});
agent.getAuthorizer().addUser({
    name: "m359", level: snmp.SecurityLevel.authPriv,
    authProtocol: snmp.AuthProtocols.md5, authKey: "<snmp-password>",
    privProtocol: snmp.PrivProtocols.des, privKey: "<snmp-password>"
});
const mib = agent.getMib();

// A delayed or extended shutdown sets the delay in seconds, 2 on the immediate shutdown aborts it.
function command(request) {
    if (request.operation == snmp.PduType.SetRequest) {
        if (request.oid.startsWith(ups + "2.6.")) {
            if (request.setValue == 2) mib.setScalarValue("upsShutdownDelay", 0);
        } else {
            mib.setScalarValue("upsShutdownDelay", request.setValue * 100);
        }
    }
    request.done();
}

for (const [name, [oid, type]] of Object.entries(scalars)) {
    mib.registerProvider({ name, type: snmp.MibProviderType.Scalar, oid, scalarType: type, maxAccess: rw,
        handler: name.endsWith("Cmd") ? command : undefined });
    mib.setScalarValue(name, type == T.OctetString ? "" : 0);
}
mib.registerProvider({
    name: "upsAlarmTable", type: snmp.MibProviderType.Table, oid: "1.3.6.1.2.1.33.1.6.2.1",
    maxAccess: snmp.MaxAccess["not-accessible"],
    tableColumns: [
        { number: 1, name: "upsAlarmId", type: T.Integer, maxAccess: ro },
        { number: 2, name: "upsAlarmDescr", type: T.OID, maxAccess: ro },
        { number: 3, name: "upsAlarmTime", type: T.TimeTicks, maxAccess: ro }
    ],
    tableIndex: [{ columnName: "upsAlarmId" }]
});

// The state file: the values above by name (TimeTicks in seconds) and "alarms", a list of alarm OIDs.
let alarmCount = 0;
function load() {
    let state;
    try {
        state = JSON.parse(fs.readFileSync(stateFile, "utf8"));
    } catch (e) {
        return console.error("state file " + stateFile + ": " + e.message);
    }
    for (const [name, [, type]] of Object.entries(scalars)) {
        if (name in state) mib.setScalarValue(name, type == T.TimeTicks ? state[name] * 100 : state[name]);
    }
    for (; alarmCount > 0; alarmCount--) mib.deleteTableRow("upsAlarmTable", [alarmCount]);
    for (const alarm of state.alarms || []) mib.addTableRow("upsAlarmTable", [++alarmCount, alarm, 0]);
}
load();
fs.watchFile(stateFile, { interval: 100 }, load);
console.log("UPS stand-in on udp 127.0.0.1:161, state file " + stateFile);
