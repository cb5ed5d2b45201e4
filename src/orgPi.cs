// placeholder: issue 9 fills this file (the org.pi.* namespaces that pidbLite's usings name)
namespace org.pi.protocol { } namespace org.pi.protocol.io { } namespace org.pi.protocol.com { }
namespace org.pi.protocol.command { } namespace org.pi.protocol.command.query { } namespace org.pi.protocol.property { }
namespace org.pi.protocol.config.database { } namespace org.pi.protocol.config.device { } namespace org.pi.global { }
namespace org.pi.protocol.meter { } namespace org.pi.protocol.meter.ammeter { } namespace org.pi.protocol.meter.voltmeter { }
namespace org.pi.protocol.property.param { } namespace org.pi.protocol.collector { }
