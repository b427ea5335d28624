namespace GARTETRO { public class Filter : System.Collections.Generic.List<System.Net.IPAddress> { } }
