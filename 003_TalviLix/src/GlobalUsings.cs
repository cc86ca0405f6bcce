// Код обращается к контексту и как MVLContext (из пространства SYVIRO), и как SYVIRO.Models.MVLContext
global using MVLContext = SYVIRO.Models.MVLContext;
