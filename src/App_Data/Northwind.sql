-- The part of the Northwind sample database that the pages read, for PostgreSQL. Safe to load again.
drop schema if exists dbo cascade;
create schema dbo;
set search_path = dbo;

create table Customers (
    CustomerID varchar(5) primary key,
    CompanyName varchar(40) not null,
    ContactName varchar(30),
    ContactTitle varchar(30),
    City varchar(15),
    PostalCode varchar(10)
);

create table Orders (
    OrderID int primary key,
    CustomerID varchar(5) references Customers,
    OrderDate timestamp,
    RequiredDate timestamp,
    ShippedDate timestamp
);

insert into Customers values
('ALFKI', 'Alfreds Futterkiste', 'Maria Anders', 'Sales Representative', 'Berlin', '12209'),
('ANATR', 'Ana Trujillo Emparedados y helados', 'Ana Trujillo', 'Owner', 'México D.F.', '05021'),
('ANTON', 'Antonio Moreno Taquería', 'Antonio Moreno', 'Owner', 'México D.F.', '05023'),
('AROUT', 'Around the Horn', 'Thomas Hardy', 'Sales Representative', 'London', 'WA1 1DP'),
('BERGS', 'Berglunds snabbköp', 'Christina Berglund', 'Order Administrator', 'Luleå', 'S-958 22'),
('BLAUS', 'Blauer See Delikatessen', 'Hanna Moos', 'Sales Representative', 'Mannheim', '68306'),
('BLONP', 'Blondesddsl père et fils', 'Frédérique Citeaux', 'Marketing Manager', 'Strasbourg', '67000'),
('BOLID', 'Bólido Comidas preparadas', 'Martín Sommer', 'Owner', 'Madrid', '28023'),
('BOTTM', 'Bottom-Dollar Markets', 'Elizabeth Lincoln', 'Accounting Manager', 'Tsawassen', 'T2F 8M4'),
('CACTU', 'Cactus Comidas para llevar', 'Patricio Simpson', 'Sales Agent', 'Buenos Aires', '1010'),
('CENTC', 'Centro comercial Moctezuma', 'Francisco Chang', 'Marketing Manager', 'México D.F.', '05022'),
('CHOPS', 'Chop-suey Chinese', 'Yang Wang', 'Owner', 'Bern', '3012'),
('COMMI', 'Comércio Mineiro', 'Pedro Afonso', 'Sales Associate', 'Sao Paulo', '05432-043'),
('CONSH', 'Consolidated Holdings', 'Elizabeth Brown', 'Sales Representative', 'London', 'WX1 6LT'),
('DRACD', 'Drachenblut Delikatessen', 'Sven Ottlieb', 'Order Administrator', 'Aachen', '52066'),
('DUMON', 'Du monde entier', 'Janine Labrune', 'Owner', 'Nantes', '44000'),
('EASTC', 'Eastern Connection', 'Ann Devon', 'Sales Agent', 'London', 'WX3 6FW'),
('ERNSH', 'Ernst Handel', 'Roland Mendel', 'Sales Manager', 'Graz', '8010'),
('FAMIA', 'Familia Arquibaldo', 'Aria Cruz', 'Marketing Assistant', 'Sao Paulo', '05442-030'),
('FISSA', 'FISSA Fabrica Inter. Salchichas S.A.', 'Diego Roel', 'Accounting Manager', 'Madrid', '28034'),
('FOLIG', 'Folies gourmandes', 'Martine Rancé', 'Assistant Sales Agent', 'Lille', '59000'),
('FOLKO', 'Folk och fä HB', 'Maria Larsson', 'Owner', 'Bräcke', 'S-844 67');

insert into Orders values
(10643, 'ALFKI', '1997-08-25', '1997-09-22', '1997-09-02'),
(10308, 'ANATR', '1996-09-18', '1996-10-16', null),
(10365, 'ANTON', '1996-11-27', '1996-12-25', '1996-12-02'),
(10355, 'AROUT', '1996-11-15', '1996-12-13', '1996-11-20'),
(10278, 'BERGS', '1996-08-12', '1996-09-09', '1996-08-16'),
(10501, 'BLAUS', '1997-04-09', '1997-05-07', '1997-04-16'),
(10265, 'BLONP', '1996-07-25', '1996-08-22', '1996-08-12'),
(10389, 'BOTTM', '1996-12-20', '1997-01-17', '1996-12-24'),
(10411, 'BOTTM', '1997-01-10', '1997-02-07', '1997-01-21');
