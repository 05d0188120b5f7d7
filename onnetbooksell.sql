CREATE TABLE sell (id INT PRIMARY KEY, bookname NVARCHAR(100), price DECIMAL(10,2), amount INT);
INSERT INTO sell VALUES (1, 'C# Primer', 59.00, 3);
INSERT INTO sell VALUES (2, 'ASP.NET Web Forms', 45.50, 1);
INSERT INTO sell VALUES (3, 'SQL Server 2000', 68.00, 2);
