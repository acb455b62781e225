using System;
using Logica.Modulos.Login;
using Logica.Modulos.Logs;

// Hace la parte del portal: ingresa con el usuario y la contraseña dados y muestra la auditoría de hoy.
if (args.Length != 2)
{
    Console.WriteLine("Uso: dotnet run --project ejemplo -- <usuario> <contraseña>");
    return 1;
}

var usuario = new LogicLogin().ValidarLogin(args[0], args[1]);
if (usuario == null)
    Console.WriteLine("Ingreso fallido.");
else
    Console.WriteLine($"Ingreso: documento {usuario.ID_DOCUMENTO}, nombre {usuario.NOMBRE}, rol {usuario.ROL}");

Console.WriteLine("Auditoría de hoy:");
foreach (var log in new LogicLog().obtenerLogs(DateTime.Today, DateTime.Today))
    Console.WriteLine($"  {log.FECHA_LOG:HH:mm:ss}  {log.ID_DOCUMENTO}  {log.NOMBRE}  {log.DESCRIPCION}");
return 0;
