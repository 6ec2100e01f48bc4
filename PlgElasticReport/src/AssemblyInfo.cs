using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// Управление общими сведениями о сборке осуществляется с помощью
// набора атрибутов. Измените значения этих атрибутов, чтобы изменить общие свойства
// сборки.
[assembly: AssemblyTitle("PlgElasticReport")]
[assembly: AssemblyDescription("Elastic Report Plugin")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("LorvaZa")]
[assembly: AssemblyProduct("PlgElasticReport")]
[assembly: AssemblyCopyright("Copyright © LorvaZa 2019")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// Видимость типов в сборке для компонентов COM
[assembly: ComVisible(false)]

// Следующий GUID предназначен для идентификатора библиотеки типов, если этот проект был представлен для COM
[assembly: Guid("622db6f6-36ea-40c5-87b2-a3216d2d5919")]
[assembly: InternalsVisibleTo("Tests")]

// Сведения о версии сборки состоят из следующих четырех значений:
//
//      Основной номер версии
//      Дополнительный номер версии      
//      Номер построения
//      Номер редакции
//
[assembly: AssemblyVersion("5.0.5.2")]
[assembly: AssemblyFileVersion("5.0.5.2")]
